/*
 * Maps medicine-cabinet entries, which use the family-activity base rather than a child base,
 * between service entities and the app model. Text fields are copied directly, and the optional
 * expiry date is converted from server UTC to local time on the way in and to UTC on the way out.
 */
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.Common.PCL.Contracts;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Health
{
    public class MedicineCabinetAdapter : BaseFamilyActivityAdapter<MedicineCabinet, FenraVel.Models.Health.MedicineCabinet>
    {
        public override void ToPOCO(MedicineCabinet fromValue, FenraVel.Models.Health.MedicineCabinet toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            toValue.Medication = fromValue.Medication;
            toValue.Uses = fromValue.Uses;
            toValue.Dosage = fromValue.Dosage;
            toValue.Frequency = fromValue.Frequency;
            toValue.Comment = fromValue.Comment;

            // With no expiry on the service side, the model's ExpiresOn is not touched here,
            // whereas ToDTO clears the service field when the model has none.
            if (fromValue.ExpiresOn.HasValue)
            {
                toValue.ExpiresOn = fromValue.ExpiresOn.Value.ToLocalTimeFromServerUtc();
            }
        }

        public override void ToDTO(FenraVel.Models.Health.MedicineCabinet fromValue, MedicineCabinet toValue, FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.Medication = fromValue.Medication;
            toValue.Uses = fromValue.Uses;
            toValue.Dosage = fromValue.Dosage;
            toValue.Frequency = fromValue.Frequency;
            toValue.Comment = fromValue.Comment;

            // Local times go up as UTC; with no expiry the service field is cleared on the
            // tracked entity.
            if (fromValue.ExpiresOn.HasValue)
            {
                toValue.ExpiresOn = fromValue.ExpiresOn.Value.ToUniversalTime();
            }
            else
            {
                toValue.ExpiresOn = null;
            }
        }
    }
}
