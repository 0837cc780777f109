/*
 * Builds the breast-feeding card for the stats summary. Sessions per day and minutes per session
 * come from the precomputed daily data. Two chart series are computed from the raw sessions,
 * grouped by calendar day and sorted by date.
 */
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts.Base;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Common.Services;

using FenraVel.Common.Helpers;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts
{

    public class BreastFeedingStatSummaryItem : StatSummaryItem
    {
        public BreastFeedingStatSummaryItem(ReportData reportData, ReportDailyAverageOrMedianData dailyData)
        {
            ActivityMenuItem = ValidMenuItems.BreastFeeding;

            SessionsPerDay = dailyData.BreastFeedingSessionCount;
            MinsPerSession = dailyData.BreastFeedingMinsPerSession;

            // This series counts sessions per day. Days without sessions are absent from the list
            // rather than listed with a zero.
            DailySessions = reportData.BreastFeedings.GroupBy(b => b.OccurredDate.Date).Select(g =>
                new DailyStatChartItem { Date = g.Key, Amount = g.Count() })
                .OrderBy(g => g.Date).ToList();

            // This series averages session length within each day. For example, sessions of 10 and
            // 20 minutes on one day give that day an Amount of 15.
            MinsPerSessions = reportData.BreastFeedings.GroupBy(b => b.OccurredDate.Date).Select(g =>
                new DailyStatChartItem { Date = g.Key, Amount = g.Average(b => b.TotalSessionLengthInMinutes) })
                .OrderBy(g => g.Date).ToList();
        }

        public decimal SessionsPerDay { get; }
        public decimal MinsPerSession { get; }
        public List<DailyStatChartItem> DailySessions { get; }
        public List<DailyStatChartItem> MinsPerSessions { get; }
    }
}
