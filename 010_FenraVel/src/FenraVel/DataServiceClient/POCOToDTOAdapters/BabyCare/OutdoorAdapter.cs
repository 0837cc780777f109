/*
 * Maps an outdoor session between the sync service entity and the app model in both directions,
 * after the base child-activity adapter's mapping. Carriers are strings on the model and
 * OutdoorCarrier rows on the service. ToDTO replaces them wholesale. It queues deletion of every
 * row the DTO holds, then queues one new row per model string in the data service context, and
 * leaves the save to the caller.
 */
using System.Collections.ObjectModel;
using System.Data.Services.Client;
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.Models.BabyCare;
using FenraVel.Models.Enums.BabyCare;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.BabyCare
{
    public class OutdoorAdapter : BaseChildActivityAdapter<SyncService.Outdoor, Models.BabyCare.Outdoor>
    {
        public override void ToPOCO(SyncService.Outdoor fromValue, Models.BabyCare.Outdoor toValue)
        {
            base.ToPOCO(fromValue, toValue);
            toValue.Id = fromValue.Id;
            toValue.SessionLengthInSeconds = fromValue.SessionLengthInSeconds;
            toValue.WasAsleep = fromValue.WasAsleep;
            toValue.BabyMood = (BabyMoodEnum)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
            // A null or empty carrier list on the DTO keeps whatever Carriers the model already
            // had.
            if (fromValue.OutdoorCarriers != null && fromValue.OutdoorCarriers.Count > 0)
            {
                toValue.Carriers = new ObservableCollection<string>();
                foreach (var carrier in fromValue.OutdoorCarriers)
                    toValue.Carriers.Add(carrier.Carrier);
            }
        }

        public override void ToDTO(Models.BabyCare.Outdoor fromValue, SyncService.Outdoor toValue, SyncService.FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);
            toValue.Id = fromValue.Id;
            toValue.SessionLengthInSeconds = fromValue.SessionLengthInSeconds;
            toValue.WasAsleep = fromValue.WasAsleep;
            toValue.BabyMood = (decimal)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
            // OutdoorCarriers is read without a null check, so the DTO must arrive with the
            // collection initialized.
            if (toValue.OutdoorCarriers.Count > 0)
            {
                foreach (var carrier in toValue.OutdoorCarriers)
                    context.DeleteObject(carrier);
            }

            if (fromValue.Carriers != null && fromValue.Carriers.Count > 0)
            {
                foreach (var carrier in fromValue.Carriers)
                {
                    // Example: the carriers "stroller" and "sling" queue two rows, each with
                    // OutdoorId equal to the model's Id.
                    var outdoorCarrier = new SyncService.OutdoorCarrier { Carrier = carrier, OutdoorId = fromValue.Id };
                    context.AddToOutdoorCarriers(outdoorCarrier);
                    context.UpdateObject(outdoorCarrier);
                }
            }
        }
    }
}
