/*
 * Maps a nail-clipping entry between the sync service entity and the app model in both directions,
 * after the base child-activity adapter's mapping. The feet/hands and filed/clipped flags are
 * plain independent booleans, and mood is the only converted field.
 */
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.Models.BabyCare;
using FenraVel.Models.Enums.BabyCare;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.BabyCare
{
    public class NailClippingAdapter : BaseChildActivityAdapter<SyncService.NailClipping, Models.BabyCare.NailClipping>
    {
        public override void ToPOCO(SyncService.NailClipping fromValue, Models.BabyCare.NailClipping toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            toValue.IsClippingTypeFeet = fromValue.IsClippingTypeFeet;
            toValue.IsClippingTypeHands = fromValue.IsClippingTypeHands;
            toValue.IsClippingMethodFiled = fromValue.IsClippingMethodFiled;
            toValue.IsClippingMethodClipped = fromValue.IsClippingMethodClipped;
            // Mood is held as a decimal on the service, so a stored 3 becomes the BabyMoodEnum
            // member whose value is 3.
            toValue.BabyMood = (BabyMoodEnum)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
        }

        public override void ToDTO(Models.BabyCare.NailClipping fromValue, SyncService.NailClipping toValue, SyncService.FenraVelEntities context)
        {
            // The context is used here only to pass it on to the base adapter.
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.IsClippingTypeFeet = fromValue.IsClippingTypeFeet;
            toValue.IsClippingTypeHands = fromValue.IsClippingTypeHands;
            toValue.IsClippingMethodFiled = fromValue.IsClippingMethodFiled;
            toValue.IsClippingMethodClipped = fromValue.IsClippingMethodClipped;
            toValue.BabyMood = (decimal)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
        }
    }
}
