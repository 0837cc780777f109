/*
 * Converts crying records between the server form and the local form, along with two string lists:
 * potential reasons and soothing techniques. Scalar fields copy straight across. On the server
 * each string is a separate child row keyed by CryingId. So ToDTO marks all existing rows of both
 * lists for deletion on the context and queues one new row per local string, replacing each list
 * as a whole instead of matching items.
 */
namespace FenraVel.DataServiceClient.POCOToDTOAdapters.DailyActivity
{
    using System.Collections.ObjectModel;

    using Base;

    using global::FenraVel.Common.PCL.Contracts;

    using FenraVel.DataServiceClient.SyncService;
    using FenraVel.Models.Enums.DailyActivities;

    public class CryingAdapter : BaseChildActivityAdapter<Crying, Models.DailyActivity.Crying>
    {
        public override void ToPOCO(Crying fromValue, Models.DailyActivity.Crying toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            toValue.SessionLengthInSeconds = fromValue.SessionLengthInSeconds;
            // The enum cast maps by numeric value alone, so an integer with no named
            // CryingIntensityEnum member passes through unchanged rather than failing.
            toValue.Intensity = (CryingIntensityEnum)fromValue.Intensity;
            toValue.Comment = fromValue.Comment;

            // A null or empty server list leaves toValue.PotentialReasons as it was; it is neither
            // cleared nor replaced with an empty collection.
            if (fromValue.CryingPotentialReasons != null && fromValue.CryingPotentialReasons.Count > 0)
            {
                toValue.PotentialReasons = new ObservableCollection<string>();
                foreach (var reason in fromValue.CryingPotentialReasons)
                {
                    toValue.PotentialReasons.Add(reason.PotentialReason);
                }
            }

            if (fromValue.CryingSoothingTechniqueUseds != null && fromValue.CryingSoothingTechniqueUseds.Count > 0)
            {
                toValue.SoothingTechniquesUsed = new ObservableCollection<string>();
                foreach (var reason in fromValue.CryingSoothingTechniqueUseds)
                {
                    toValue.SoothingTechniquesUsed.Add(reason.SoothingTechniqueUsed);
                }
            }
        }

        public override void ToDTO(Models.DailyActivity.Crying fromValue, Crying toValue, FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.SessionLengthInSeconds = fromValue.SessionLengthInSeconds;
            toValue.Intensity = (int)fromValue.Intensity;
            toValue.Comment = fromValue.Comment;

            // The existing server rows are read without a null check, so both server collections
            // must be non-null here. Every row is marked for deletion before the new rows are
            // queued, so a null or empty local list ends up removing all server reasons.
            if (toValue.CryingPotentialReasons.Count > 0)
            {
                foreach (var reason in toValue.CryingPotentialReasons)
                {
                    context.DeleteObject(reason);
                }
            }

            if (toValue.CryingSoothingTechniqueUseds.Count > 0)
            {
                foreach (var reason in toValue.CryingSoothingTechniqueUseds)
                {
                    context.DeleteObject(reason);
                }
            }

            if (fromValue.PotentialReasons != null && fromValue.PotentialReasons.Count > 0)
            {
                foreach (var reason in fromValue.PotentialReasons)
                {
                    // Each string becomes its own row, linked back through CryingId. Two identical
                    // strings in the local list produce two separate rows.
                    var cryingReason = new CryingPotentialReason { CryingId = fromValue.Id, PotentialReason = reason };
                    context.AddToCryingPotentialReasons(cryingReason);
                    context.UpdateObject(cryingReason);
                }
            }

            if (fromValue.SoothingTechniquesUsed != null && fromValue.SoothingTechniquesUsed.Count > 0)
            {
                foreach (var reason in fromValue.SoothingTechniquesUsed)
                {
                    var soothingReason = new CryingSoothingTechniqueUsed { SoothingTechniqueUsed = reason, CryingId = fromValue.Id };
                    context.AddToCryingSoothingTechniqueUseds(soothingReason);
                    context.UpdateObject(soothingReason);
                }
            }
        }
    }
}
