/*
 * Holds one report row of per-day activity counts, each count paired with an Include flag of the
 * same activity name.
 */
using FenraVel.ViewModels.Reporting.DailyActivity.ActivityDetailParts;

namespace FenraVel.ViewModels.Reporting.DailyActivity
{
    public class HistoryItem
    {
        public string Date { get; set; }
        public double BottleFeedingCount { get; set; }
        public double BreastFeedingCount { get; set; }
        public double PumpingCount { get; set; }
        public double DiaperChangeCount { get; set; }
        public double SleepingCount { get; set; }
        public double SolidFoodCount { get; set; }

        public bool IncludeBottleFeeding { get; set; }
        public bool IncludeBreastFeeding { get; set; }
        public bool IncludePumping { get; set; }
        public bool IncludeDiaperChange { get; set; }
        public bool IncludeSleeping { get; set; }
        public bool IncludeSolidFood { get; set; }

        public override string ToString()
        {
            // Concatenates the date and all six counts with no separators, formatting the numbers
            // with the current culture. For example, date "mon" with counts 1, 2, 0, 3, 0, 0
            // yields "mon120300".
            return this.Date + this.BottleFeedingCount + this.BreastFeedingCount + this.PumpingCount + this.DiaperChangeCount + this.SleepingCount + this.SolidFoodCount;
        }
    }
}
