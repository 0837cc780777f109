/*
 * Copies vital-stat measurements between the model and any object implementing the shared
 * IVitalStat contract, through static methods with no base class and no context. Times are
 * converted from server UTC to local time on the way in and back to UTC on the way out. The Id
 * maps to the model's VitalStatId.
 */
using FenraVel.DataServiceClient.SyncService.Contracts.SharedModels;
using FenraVel.Models.Health;
using FenraVel.Common.PCL.Contracts;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Health
{
    public class VitalStatAdapter
    {
        public static void ToPOCO(IVitalStat fromValue, VitalStat toValue)
        {
            toValue.VitalStatId = fromValue.Id;
            toValue.CreatedOn = fromValue.CreatedOn.ToLocalTimeFromServerUtc();
            toValue.RecordedOn = fromValue.RecordedOn.ToLocalTimeFromServerUtc();
            // A missing weight, length or head size becomes the type's default value, 0. ToDTO
            // then sends that 0 back, so after a round trip a missing measurement is stored as 0
            // rather than null.
            toValue.Weight = fromValue.Weight.GetValueOrDefault();
            toValue.Length = fromValue.Length.GetValueOrDefault();
            toValue.HeadCircumference = fromValue.HeadCircumference.GetValueOrDefault();
            toValue.IsWeightMetric = fromValue.IsWeightMetric;
            toValue.IsLengthMetric = fromValue.IsLengthMetric;
            toValue.IsHeadMetric = fromValue.IsHeadMetric;
        }

        public static void ToDTO(VitalStat fromValue, IVitalStat toValue)
        {
            toValue.Id = fromValue.VitalStatId;
            // RecordedOn and CreatedOn are converted with DateTime.ToUniversalTime, the reverse of
            // the ToPOCO conversion, so local times leave as UTC.
            toValue.RecordedOn = fromValue.RecordedOn.ToUniversalTime();
            toValue.CreatedOn = fromValue.CreatedOn.ToUniversalTime();
            toValue.Weight = fromValue.Weight;
            toValue.Length = fromValue.Length;
            toValue.HeadCircumference = fromValue.HeadCircumference;
            toValue.IsWeightMetric = fromValue.IsWeightMetric;
            toValue.IsLengthMetric = fromValue.IsLengthMetric;
            toValue.IsHeadMetric = fromValue.IsHeadMetric;
        }
    }
}
