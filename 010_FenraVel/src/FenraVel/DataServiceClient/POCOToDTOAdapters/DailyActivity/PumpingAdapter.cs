/*
 * Maps pumping sessions, which use the plain activity base rather than the child-activity base,
 * between service entities and the app model. Amounts, session lengths, unit flag, milk-bank item
 * link and comment are copied field by field, with different member names on each side.
 */
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.DataServiceClient.SyncService;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.DailyActivity
{
    public class PumpingAdapter : BaseActivityAdapter<Pumping, FenraVel.Models.DailyActivity.Pumping>
    {
        public override void ToPOCO(Pumping fromValue, FenraVel.Models.DailyActivity.Pumping toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            // A service record with no FamilyId leaves the model's FamilyId as it was; ToDTO
            // always writes the model value back.
            if (fromValue.FamilyId != null)
                toValue.FamilyId = fromValue.FamilyId.Value;
            toValue.RightAmount = fromValue.RightAmount;
            toValue.LeftAmount = fromValue.LeftAmount;
            // The service names session lengths ...SessionInSeconds and the model names them
            // ...SessionLengthInSeconds; the pairs are swapped back in ToDTO.
            toValue.RightSessionLengthInSeconds = fromValue.RightSessionInSeconds;
            toValue.LeftSessionLengthInSeconds = fromValue.LeftSessionInSeconds;
            toValue.IsMetric = fromValue.IsMetric;
            // MBInventoryItemId on the service side pairs with MilkBankInventoryItemId on the
            // model.
            toValue.MilkBankInventoryItemId = fromValue.MBInventoryItemId;
            toValue.Comment = fromValue.Comment;
        }

        public override void ToDTO(FenraVel.Models.DailyActivity.Pumping fromValue, Pumping toValue, FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.FamilyId = fromValue.FamilyId;
            toValue.RightAmount = fromValue.RightAmount;
            toValue.LeftAmount = fromValue.LeftAmount;
            toValue.RightSessionInSeconds = fromValue.RightSessionLengthInSeconds;
            toValue.LeftSessionInSeconds = fromValue.LeftSessionLengthInSeconds;
            toValue.IsMetric = fromValue.IsMetric;
            toValue.Comment = fromValue.Comment;
            toValue.MBInventoryItemId = fromValue.MilkBankInventoryItemId;
        }
    }
}
