/*
 * Maps a massage entry between the sync service entity and the app model in both directions, on
 * top of the base child-activity adapter's mapping. The seven body-area flags copy straight across
 * as independent booleans, so several can be true at once. Mood is a decimal on the service side
 * and a BabyMoodEnum on the model. Product usages are strings on the model and separate rows on
 * the service. Each ToDTO call rebuilds them by queuing deletes for the old rows and inserts for
 * the new ones in the data service context.
 */
using System.Collections.ObjectModel;
using System.Data.Services.Client;
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.Models.BabyCare;
using FenraVel.Models.Enums.BabyCare;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.BabyCare
{
    public class MassageAdapter : BaseChildActivityAdapter<SyncService.Massage, Models.BabyCare.Massage>
    {
        public override void ToPOCO(SyncService.Massage fromValue, Models.BabyCare.Massage toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            toValue.IsMassageTypeFullBody = fromValue.IsMassageTypeFullBody;
            toValue.IsMassageTypeLegs = fromValue.IsMassageTypeLegs;
            toValue.IsMassageTypeArms = fromValue.IsMassageTypeArms;
            toValue.IsMassageTypeTummy = fromValue.IsMassageTypeTummy;
            toValue.IsMassageTypeBack = fromValue.IsMassageTypeBack;
            toValue.IsMassageTypeFeet = fromValue.IsMassageTypeFeet;
            toValue.IsMassageTypeHands = fromValue.IsMassageTypeHands;
            // The cast does not validate the number, so an unknown stored mood arrives as an
            // unnamed BabyMoodEnum value.
            toValue.BabyMood = (BabyMoodEnum)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
            if (fromValue.MassageProductUsages != null && fromValue.MassageProductUsages.Count > 0)
            {
                toValue.ProductUsages = new ObservableCollection<string>();
                foreach (var productUsage in fromValue.MassageProductUsages)
                    toValue.ProductUsages.Add(productUsage.Product);
            }

        }

        public override void ToDTO(Models.BabyCare.Massage fromValue, SyncService.Massage toValue, SyncService.FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.IsMassageTypeFullBody = fromValue.IsMassageTypeFullBody;
            toValue.IsMassageTypeLegs = fromValue.IsMassageTypeLegs;
            toValue.IsMassageTypeArms = fromValue.IsMassageTypeArms;
            toValue.IsMassageTypeTummy = fromValue.IsMassageTypeTummy;
            toValue.IsMassageTypeBack = fromValue.IsMassageTypeBack;
            toValue.IsMassageTypeFeet = fromValue.IsMassageTypeFeet;
            toValue.IsMassageTypeHands = fromValue.IsMassageTypeHands;
            toValue.BabyMood = (decimal)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
            // The existing row collection is read without a null check, so the DTO must arrive
            // with it set.
            if (toValue.MassageProductUsages.Count > 0)
            {
                foreach (var productUsage in toValue.MassageProductUsages)
                    context.DeleteObject(productUsage);
            }

            if (fromValue.ProductUsages != null && fromValue.ProductUsages.Count > 0)
            {
                foreach (var product in fromValue.ProductUsages)
                {
                    // Duplicates are kept: a list of "oil", "oil" yields two rows that share the
                    // same MassageId.
                    var massageProductUsage = new SyncService.MassageProductUsage { Product = product, MassageId = fromValue.Id };
                    context.AddToMassageProductUsages(massageProductUsage);
                    context.UpdateObject(massageProductUsage);
                }
            }
        }
    }
}
