/*
 * Enumerates the twenty kinds of chart item, grouped by activity: breastfeeding, diapers, bottle
 * feeding, sleeping, pumping, then single entries for the rest.
 */
namespace FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base
{
    public enum ChartItemTypeEnum
    {
        /// <summary>
        /// No values are set explicitly, so each member's number is its position from zero, and
        /// inserting or reordering members shifts the numbers after it.
        /// </summary>
        BreastFeedingLeft,
        BreastFeedingRight,
        BreastFeedingPaused,
        BreastFeedingSession,
        DiaperChangeWet,
        DiaperChangeDirty,
        BottleFeedingBreastMilk,
        BottleFeedingFormula,
        BottleFeedingOther,
        SleepingNap,
        SleepingOvernight,
        SleepingInterruption,
        PumpingLeftOnly,
        PumpingRightOnly,
        PumpingDoubleSide,
        PumpingOverall,
        TummyTime,
        SolidFoodFeeding,
        Supplement,
        Crying
    }
}
