/*
 * Maps supplement records, with reactions and dosage usages, between service entities and the app
 * model after the base child-activity mapping. ToPOCO builds new model collections only when the
 * service record has entries. ToDTO marks every existing reaction, then every existing usage, for
 * deletion through the context. After each deletion step it adds fresh rows keyed by the
 * supplement's Id.
 */
using System.Collections.ObjectModel;
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.Common.Helpers;
using System;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Health
{
    public class SupplementAdapter : BaseChildActivityAdapter<Supplement, FenraVel.Models.Health.Supplement>
    {
        public override void ToPOCO(Supplement fromValue, FenraVel.Models.Health.Supplement toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            toValue.Comment = fromValue.Comment;

            // A null or empty service list leaves the model's Reactions and SupplementUsages as
            // they were.
            if (fromValue.SupplementReactions != null && fromValue.SupplementReactions.Count > 0)
            {
                toValue.Reactions = new System.Collections.ObjectModel.ObservableCollection<string>();

                foreach (var reaction in fromValue.SupplementReactions)
                {
                    toValue.Reactions.Add(reaction.Reaction);
                }
            }
            if (fromValue.SupplementUsages != null && fromValue.SupplementUsages.Count > 0)
            {
                toValue.SupplementUsages = new RangeObservableCollection<FenraVel.Models.Health.SupplementUsage>();

                foreach (var usage in fromValue.SupplementUsages)
                {
                    var newUsage = new FenraVel.Models.Health.SupplementUsage()
                               {
                                   Id = usage.Id,
                                   SupplementName = usage.SupplementName,
                                   DosageType = usage.DosageType
                               };
                    // A null service dosage leaves the model's DosageAmount at whatever the new
                    // SupplementUsage starts with.
                    if (usage.DosageAmount != null)
                    {
                        // Trailing decimal zeros are trimmed from the value, so 2.500 becomes 2.5.
                        // Whole numbers such as 10 keep their value.
                        newUsage.DosageAmount = Convert.ToDecimal(usage.DosageAmount) / 1.000000000000000000000000000000000m;
                    }
                    toValue.SupplementUsages.Add(newUsage);
                }
            }
        }

        public override void ToDTO(FenraVel.Models.Health.Supplement fromValue, Supplement toValue, FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.Comment = fromValue.Comment;

            // Existing reactions are deleted before new ones are added, so the model's list
            // replaces the stored one.
            if (toValue.SupplementReactions.Count > 0)
            {
                foreach (SupplementReaction reaction in toValue.SupplementReactions)
                {
                    context.DeleteObject(reaction);
                }
            }
            if (fromValue.Reactions != null && fromValue.Reactions.Count > 0)
            {
                foreach (var reaction in fromValue.Reactions)
                {
                    var newReaction = new SupplementReaction
                                          {
                                              SupplementId = fromValue.Id,
                                              Reaction = reaction
                                          };

                    context.AddToSupplementReactions(newReaction);
                    context.UpdateObject(newReaction);
                }
            }
            // Usages follow the same delete-then-add order as reactions.
            if (toValue.SupplementUsages.Count > 0)
            {
                foreach (var usage in toValue.SupplementUsages)
                {
                    context.DeleteObject(usage);
                }
            }
            if (fromValue.SupplementUsages != null && fromValue.SupplementUsages.Count > 0)
            {
                foreach (var usage in fromValue.SupplementUsages)
                {
                    var newUsage = new SupplementUsage
                                       {
                                           SupplementId = fromValue.Id,
                                           SupplementName = usage.SupplementName ?? string.Empty,
                                           DosageAmount = usage.DosageAmount,
                                           DosageType = usage.DosageType
                                       };

                    context.AddToSupplementUsages(newUsage);
                    context.UpdateObject(newUsage);
                }
            }
        }
    }
}
