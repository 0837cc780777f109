/*
 * Builds the bottle-feeding card for the stats summary. Two figures are copied from the
 * precomputed daily data. Two day-by-day chart series are built from the raw bottle records: one
 * counts bottles per day and one totals the amounts fed per day.
 */
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts.Base;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;

using FenraVel.Common.Helpers;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts
{
    public class BottleFeedingStatSummaryItem : StatSummaryItem
    {
        public BottleFeedingStatSummaryItem(ReportData reportData, ReportDailyAverageOrMedianData dailyData, bool useMetric)
        {
            // This must be assigned before DailyAmounts is built, because the summing lambda reads
            // UseMetric while ToList runs inside this constructor.
            UseMetric = useMetric;
            ActivityMenuItem = ValidMenuItems.BottleFeeding;

            TotalBottlesPerDay = dailyData.BottleFeedingDailyCount;

            // Bottles are grouped by calendar day and sorted by date. A day with no bottles has no
            // entry at all rather than a zero.
            BottlesPerDay = reportData.BottleFeedings.GroupBy(b => b.OccurredDate.Date).Select(g =>
                new DailyStatChartItem { Date = g.Key, Amount = g.Count() }).OrderBy(g => g.Date).ToList();

            // Each content item is flattened together with its bottle's date, so a bottle with two
            // items adds both amounts to its day. Each amount goes through NormalizeAmount with
            // its own IsMetric flag and the user's UseMetric setting before the sum.
            DailyAmounts =
                reportData.BottleFeedings.SelectMany(b => b.ContentItems.Select(c => new
                    { b.OccurredDate, c.Amount, c.Contents, IsMetric = c.IsMetric })).GroupBy(b => b.OccurredDate.Date)
                    .Select(g => new DailyStatChartItem
                    {
                        Date = g.Key,
                        Amount = g.Sum(b => MathHelpers.NormalizeAmount(b.Amount, b.IsMetric, UseMetric))
                    }).OrderBy(g => g.Date).ToList();

            DailyAmount = dailyData.BottleFeedingDailyAmount;
        }

        public bool UseMetric { get; }

        public decimal TotalBottlesPerDay { get; }
        public decimal DailyAmount { get; }
        public List<DailyStatChartItem> BottlesPerDay { get; }
        public List<DailyStatChartItem> DailyAmounts { get; }
    }
}
