/*
 * Holds one set of per-day figures for each activity type, of the kind RefreshData gets from
 * ReportDataDailyAveragesOrMedians.GetDailyAverageData after loading report data. The calculation
 * method and the family calculation settings are fixed at construction and are read-only. Every
 * figure is a settable property filled in after creation, using decimal counts and a mix of int
 * and decimal minute values.
 */
using System.Collections.Generic;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Setting.Reporting;

namespace FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport
{
    public class ReportDailyAverageOrMedianData
    {
        /// <summary>
        /// Both values are stored as given and cannot change later, so a different method or
        /// different settings need a new instance.
        /// </summary>
        public ReportDailyAverageOrMedianData(CalculationMethodEnum calculationMethod, FamilyReportCalcSettings familyReportCalcSettings)
        {
            CalculationMethod = calculationMethod;
            FamilyReportCalcSettings = familyReportCalcSettings;
        }

        public CalculationMethodEnum CalculationMethod { get; }

        /// <summary>
        /// The diaper figures are decimal, so a per-day value with a fraction, such as 2.5, can be
        /// held.
        /// </summary>
        public decimal DiapersDailyTotal { get; set; }

        public decimal DiapersDailyWet { get; set; }

        public decimal DiapersDailyDirty { get; set; }

        public FamilyReportCalcSettings FamilyReportCalcSettings { get; }

        #region BreastFeeding

        public decimal BreastFeedingSessionCount { get; set; }

        public decimal BreastFeedingLBSessionCount { get; set; }

        public decimal BreastFeedingRBSessionCount { get; set; }

        /// <summary>
        /// The per-day minute totals here are int and hold whole minutes only, while the
        /// per-session figures below are decimal.
        /// </summary>
        public int BreastFeedingMinsPerDay { get; set; }

        public int BreastFeedingLBMinsPerDay { get; set; }

        public int BreastFeedingRBMinsPerDay { get; set; }

        public int BreastFeedingInterruptionPerDay { get; set; }

        public int BreastFeedingOverallMinsPerDay { get; set; }

        public decimal BreastFeedingMinsPerSession { get; set; }

        public decimal BreastFeedingLBMinsPerSession { get; set; }

        public decimal BreastFeedingRBMinsPerSession { get; set; }

        public decimal BreastFeedingInterruptionMinsPerSession { get; set; }

        public decimal BreastFeedingOverallMinsPerSession { get; set; }

        #endregion BreastFeeding

        #region BottleFeeding

        /// <summary>
        /// An itemised breakdown kept alongside the overall bottle-feeding totals below; like every
        /// list property in this class, it stays null until it is assigned.
        /// </summary>
        public List<BottleFeedingDailyAverageOrMedianItem> BottleFeedingDailyAverageOrMedianItems { get; set; }
        
        public decimal BottleFeedingDailyCount { get; set; }

        public decimal BottleFeedingDailyAmount { get; set; }

        public decimal BottleFeedingDailyAmountPerBottle { get; set; }

        #endregion BottleFeeding

        #region Crying

        /// <summary>
        /// The crying figures are all decimal, so sessions per day and minutes per session can both
        /// carry fractions.
        /// </summary>
        public decimal CryingSessionsPerDay { get; set; }

        public decimal CryingMinsPerSession { get; set; }

        public decimal CryingMinsPerDay { get; set; }

        #endregion Crying

        #region TummyTime

        public decimal TummyTimeSessionsPerDay { get; set; }

        public decimal TummyTimeSessionLengthInMins { get; set; }

        public decimal TummyTimeSessionDailyLengthInMins { get; set; }

        public decimal TummyTimeLiftedHeadSessionLengthInMins { get; set; }

        #endregion TummyTime

        #region Sleeping

        /// <summary>
        /// Sleep durations are whole minutes (int) while the counts are decimal, so 1.5 naps a day
        /// can be held but 90.5 minutes cannot.
        /// </summary>
        public int SleepingDailyNightSleepLengthInMinutes { get; set; }
        
        public decimal SleepingDailyNightInterruptionsCount { get; set; }

        public int SleepingDailyNightInterruptionLengthInMinutes { get; set; }

        public int SleepingDailyNightInterruptionLengthPerSessionInMinutes { get; set; }

        public decimal SleepingDailyNapCount { get; set; }

        public int SleepingDailyNapSessionLengthInMinutes { get; set; }

        public int SleepingDailyNapTotalSessionsLengthMinutes { get; set; }

        public int SleepingDailyTotalSleepLengthInMinutes { get; set; }

        public decimal SleepingDailyWakeWindowCount { get; set; }

        public int SleepingDailyWakeWindowSessionLengthInMinutes { get; set; }

        public int SleepingDailyWakeWindowTotalSessionsLengthMinutes { get; set; }

        public int SleepingDailyTotalWakeWindowLengthInMinutes { get; set; }

        #endregion Sleeping

        #region Pumping

        /// <summary>
        /// Pumping keeps amount, session and minute figures for the total and for the LB and RB
        /// variants, all as decimal.
        /// </summary>
        public decimal PumpingAmountPerSession { get; set; }

        public decimal PumpingLBAmountPerSession { get; set; }

        public decimal PumpingRBAmountPerSession { get; set; }

        public decimal PumpingAmountPerDay { get; set; }

        public decimal PumpingLBAmountPerDay { get; set; }

        public decimal PumpingRBAmountPerDay { get; set; }

        public decimal PumpingSessionsPerDay { get; set; }

        public decimal PumpingLBSessionsPerDay { get; set; }

        public decimal PumpingRBSessionsPerDay { get; set; }

        public decimal PumpingMinsPerSession { get; set; }

        public decimal PumpingLBMinsPerSession { get; set; }

        public decimal PumpingRBMinsPerSession { get; set; }

        public decimal PumpingMinsPerDay { get; set; }

        public decimal PumpingLBMinsPerDay { get; set; }

        public decimal PumpingRBMinsPerDay { get; set; }

        #endregion Pumping

        #region SolidFoodFeeding

        public decimal SolidFoodFeedingPerDay { get; set; }

        #endregion SolidFoodFeeding

        #region SupplementFeeding

        public decimal SupplementPerDay { get; set; }
        
        /// <summary>
        /// A list of items beside the single SupplementPerDay figure; it is null until assigned.
        /// </summary>
        public List<SupplementDailyAverageOrMedianItem> SupplementDailyAverageOrMedianItems { get; set; }

        #endregion

        #region Illness

        public decimal IllnessMedicationPerDay { get; set; }
        
        /// <summary>
        /// A list of medication items beside the single IllnessMedicationPerDay figure; it is null
        /// until assigned.
        /// </summary>
        public List<MedicationDailyAverageOrMedianItem> IllnessMedicationDailyAverageOrMedianItems { get; set; }

        #endregion
    }
}
