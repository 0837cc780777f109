/*
 * Builds the crying summary for the stats screen. The per-day headline figures are copied from the
 * precomputed daily data. Two chart series, minutes and sessions, are rebuilt from the raw crying
 * records, bucketed by calendar day in ascending date order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts.Base;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts
{
    public class CryingStatSummaryItem : StatSummaryItem
    {
        public decimal TotalSessionsPerDay { get; }
        public decimal TotalMinsPerDay { get; }
        public List<DailyStatChartItem> SessionPerDay { get; }
        public List<DailyStatChartItem> MinsPerDay { get; }
        
        public CryingStatSummaryItem(ReportData reportData, ReportDailyAverageOrMedianData dailyData)
        {
            //Set Up
            ActivityMenuItem = ValidMenuItems.Crying;

            //Basic Props
            TotalSessionsPerDay = dailyData.CryingSessionsPerDay;
            TotalMinsPerDay = dailyData.CryingMinsPerDay;

            // Grouping on OccurredDate.Date drops the time of day, so all cryings on one date
            // share a bucket. Days with no crying get no entry rather than a zero: entries of 10
            // and 5 minutes on one day and none the next give a single point of 15.
            MinsPerDay = reportData.Cryings.GroupBy(t => t.OccurredDate.Date)
                .Select(g => new DailyStatChartItem()
                {
                    Date = g.Key,
                    Amount = g.Sum(t => t.SessionLengthInMinutes)
                })
                .OrderBy(g => g.Date)
                .ToList();

            SessionPerDay = reportData.Cryings.GroupBy(t => t.OccurredDate.Date)
                .Select(g => new DailyStatChartItem()
                {
                    Date = g.Key,
                    Amount = g.Count()
                })
                .OrderBy(g => g.Date)
                .ToList();
        }
    }
}
