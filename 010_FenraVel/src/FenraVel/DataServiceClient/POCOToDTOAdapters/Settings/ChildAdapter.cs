/*
 * Static two-way mapping between the registration service's child record and the app's child
 * settings model. Enums cross as shorts, and timestamps are shifted between server UTC and local
 * time. The birth vital stat is handed to VitalStatAdapter for its own fields. ToPOCO builds a
 * fresh model stat, while ToDTO reuses any stat object already on the DTO.
 */
using FenraVel.Common.PCL.Contracts;
using FenraVel.DataServiceClient.POCOToDTOAdapters.Health;
using FenraVel.Models.Enums;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Settings
{
    public class ChildAdapter
    {
        public static void ToPOCO(RegistrationService.Child fromValue, Models.Setting.Child toValue)
        {
            // The service Id lands in ChildId on the model, and ToDTO maps it back the same way.
            toValue.ChildId = fromValue.Id;
            toValue.CreatedOn = fromValue.CreatedOn.ToLocalTimeFromServerUtc();
            toValue.Name = fromValue.Name;
            toValue.FamilyId = fromValue.FamilyId;
            toValue.Gender = (GenderEnum)fromValue.Gender;
            toValue.UnspecifiedGrowthChartGender = (GenderEnum)fromValue.UnspecifiedGrowthChartGender;
            toValue.BloodType = (BloodTypeEnum)fromValue.BloodType;
            toValue.Color = fromValue.Color;
            // The feeding flags may be null on the service; a null becomes false because "is bool"
            // only matches an actual value.
            toValue.IsBottleFeeding = fromValue.IsBottleFeeding is bool ? (bool)fromValue.IsBottleFeeding : false;
            toValue.IsBreastFeeding = fromValue.IsBreastFeeding is bool ? (bool)fromValue.IsBreastFeeding : false;
            toValue.IsInactive = fromValue.IsInactive;
            toValue.BirthDate = fromValue.BirthDate;
            toValue.DueDate = fromValue.DueDate;
            toValue.IsPreemie = fromValue.IsPreemie;
            if (fromValue.LastUpdatedOn != null)
                toValue.LastUpdatedOn = fromValue.LastUpdatedOn.Value.ToLocalTimeFromServerUtc();

            if (fromValue.BirthVitalStat != null)
            {
                var birthVitalStat = new Models.Health.VitalStat();
                VitalStatAdapter.ToPOCO(fromValue.BirthVitalStat, birthVitalStat);
                toValue.BirthVitalStat = birthVitalStat;
            }

        }

        /// <summary>
        /// CreatedOn is not written, so the DTO keeps whatever creation time it already carries.
        /// </summary>
        public static void ToDTO(Models.Setting.Child fromValue, RegistrationService.Child toValue)
        {
            toValue.Id = fromValue.ChildId;
            toValue.Name = fromValue.Name;
            toValue.FamilyId = fromValue.FamilyId;
            toValue.Gender = (short)fromValue.Gender;
            toValue.UnspecifiedGrowthChartGender = (short)fromValue.UnspecifiedGrowthChartGender;
            toValue.BloodType = (short)fromValue.BloodType;
            toValue.Color = fromValue.Color;
            toValue.IsBottleFeeding = fromValue.IsBottleFeeding;
            toValue.IsBreastFeeding = fromValue.IsBreastFeeding;
            toValue.LastUpdatedOn = fromValue.LastUpdatedOn.ToUniversalTime();
            toValue.IsInactive = fromValue.IsInactive;
            toValue.BirthDate = fromValue.BirthDate;
            toValue.DueDate = fromValue.DueDate;
            toValue.IsPreemie = fromValue.IsPreemie;
            // A null model stat leaves both BirthVitalStat and BirthVitalStatId on the DTO
            // unchanged.
            if (fromValue.BirthVitalStat !=null)
            {
                var vitalStat = toValue.BirthVitalStat ?? new RegistrationService.VitalStat();
                VitalStatAdapter.ToDTO(fromValue.BirthVitalStat, vitalStat);
                toValue.BirthVitalStat = vitalStat;
                // The Id is read after VitalStatAdapter.ToDTO has run, so the foreign key matches
                // the stat as filled.
                toValue.BirthVitalStatId = vitalStat.Id;
            }
        }
    }
}
