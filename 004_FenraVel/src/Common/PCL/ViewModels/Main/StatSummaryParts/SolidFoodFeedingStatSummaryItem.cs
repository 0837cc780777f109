/*
 * Builds the solid food stat summary from report data: per-day feeding counts for a chart, plus
 * the daily figure taken from the average or median data.
 */
using System.Linq;
using FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts.Base;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts
{
    public class SolidFoodFeedingStatSummaryItem : StatSummaryItem
    {
        public SolidFoodFeedingStatSummaryItem(ReportData reportData, ReportDailyAverageOrMedianData dailyData)
        {
            ActivityMenuItem = ValidMenuItems.SolidFoodFeeding;
            // Groups feedings by calendar day, ignoring time of day, and counts each group; days
            // with no feedings get no point. Sorted by date for charting.
            SessionsPerDay = reportData.SolidFoodFeedings.GroupBy(t => t.OccurredDate.Date).Select(g => new DailyStatChartItem() { Date = g.Key, Amount = g.Count() }).OrderBy(g => g.Date).ToList();
            TotalSessionsPerDay = dailyData.SolidFoodFeedingPerDay;
        }

        public decimal TotalSessionsPerDay { get; set; }
        public System.Collections.Generic.List<DailyStatChartItem> SessionsPerDay { get; set; }
    }
}
