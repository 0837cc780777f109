/*
 * Maps an oral-care entry between the sync service entity and the app model in both directions,
 * after the base child-activity adapter's mapping, copying session length and the three tool flags
 * unchanged.
 */
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.Models.BabyCare;
using FenraVel.Models.Enums.BabyCare;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.BabyCare
{
    public class OralCareAdapter : BaseChildActivityAdapter<SyncService.OralCare, Models.BabyCare.OralCare>
    {
        public override void ToPOCO(SyncService.OralCare fromValue, Models.BabyCare.OralCare toValue)
        {
            base.ToPOCO(fromValue, toValue);


            toValue.Id = fromValue.Id;
            // The length is copied as is, so both sides must agree that it counts seconds.
            toValue.SessionLengthInSeconds = fromValue.SessionLengthInSeconds;
            toValue.UsedToothpaste = fromValue.UsedToothpaste;
            toValue.UsedToothbrush = fromValue.UsedToothbrush;
            toValue.UsedGumMassager = fromValue.UsedGumMassager;
            toValue.BabyMood = (BabyMoodEnum)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
        }

        public override void ToDTO(Models.BabyCare.OralCare fromValue, SyncService.OralCare toValue, SyncService.FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);


            toValue.Id = fromValue.Id;
            toValue.SessionLengthInSeconds = fromValue.SessionLengthInSeconds;
            toValue.UsedToothpaste = fromValue.UsedToothpaste;
            toValue.UsedToothbrush = fromValue.UsedToothbrush;
            toValue.UsedGumMassager = fromValue.UsedGumMassager;
            // Writing the mood back as a decimal mirrors the enum cast in ToPOCO, so a round trip
            // keeps the same number.
            toValue.BabyMood = (decimal)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
        }
    }
}
