/*
 * Copies diaper-change fields both ways after the base child-activity mapping. The change type and
 * baby mood are cast between the service's integers and the model's enums, and all other fields
 * are copied unchanged.
 */
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.Models.Enums;
using FenraVel.Models.Enums.BabyCare;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.DailyActivity
{
    public class DiaperChangeAdapter : BaseChildActivityAdapter<DiaperChange, FenraVel.Models.DailyActivity.DiaperChange>
    {
        public override void ToPOCO(DiaperChange fromValue, FenraVel.Models.DailyActivity.DiaperChange toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            toValue.IsOpenAirAccident = fromValue.IsOpenAirAccident;
            toValue.IsDiaperLeak = fromValue.IsDiaperLeak;
            // The int-to-enum cast is not checked, so a number with no matching name is kept as an
            // unnamed enum value; ToDTO casts it back to the same number.
            toValue.Type = (DiaperChangeTypeEnum)fromValue.ChangeType;
            toValue.Amount = fromValue.Amount;
            toValue.Color = fromValue.Color;
            toValue.Consistency = fromValue.Consistency;
            toValue.BabyMood = (BabyMoodEnum)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
        }

        public override void ToDTO(FenraVel.Models.DailyActivity.DiaperChange fromValue, DiaperChange toValue, FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.IsOpenAirAccident = fromValue.IsOpenAirAccident;
            toValue.IsDiaperLeak = fromValue.IsDiaperLeak;
            // These casts reverse the ToPOCO casts, so a round trip keeps the numeric codes.
            toValue.ChangeType = (int)fromValue.Type;
            toValue.Amount = fromValue.Amount;
            toValue.Color = fromValue.Color;
            toValue.Consistency = fromValue.Consistency;
            toValue.BabyMood = (int)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
        }
    }
}
