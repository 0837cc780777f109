/*
 * Builds the tummy time stat summary: copies sessions per day and minutes per session from the
 * average or median data, then derives two date-ordered chart series from the raw tummy time
 * records. Every property is get-only and set once here.
 */
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts.Base;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts
{
    public class TummyTimeStatSummaryItem : StatSummaryItem
    {
        public decimal TotalSessionsPerDay { get; }
        public decimal MinsPerSession { get; }

        public List<DailyStatChartItem> SessionPerDay { get; }
        public List<DailyStatChartItem> MinsPerSessions { get; }

        public TummyTimeStatSummaryItem(ReportData reportData, ReportDailyAverageOrMedianData dailyData)
        {
            ActivityMenuItem = ValidMenuItems.TummyTime;
            TotalSessionsPerDay = dailyData.TummyTimeSessionsPerDay;
            MinsPerSession = dailyData.TummyTimeSessionLengthInMins;

            // Each point sums all session minutes of one calendar day rather than averaging them,
            // e.g. sessions of 5 and 10 minutes on one day give 15.
            MinsPerSessions =
                reportData.TummyTimes.GroupBy(t => t.OccurredDate.Date)
                    .Select(g => new DailyStatChartItem() { Date = g.Key, Amount = g.Sum(t => t.SessionLengthInMinutes) })
                    .OrderBy(g => g.Date)
                    .ToList();


            // Counts sessions per calendar day with the same grouping, so both series cover the
            // same dates; days without sessions are absent.
            SessionPerDay =
               reportData.TummyTimes.GroupBy(t => t.OccurredDate.Date)
                   .Select(g => new DailyStatChartItem() { Date = g.Key, Amount = g.Count() })
                   .OrderBy(g => g.Date)
                   .ToList();
        }
    }
}
