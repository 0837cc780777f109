/*
 * Builds the sleep summary. Three minute-total chart series are summed from the raw sleep records
 * by calendar date: one for all sleep, one for night sleep and one for naps. The headline lengths
 * are turned from the precomputed daily minutes into TimeSpans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts.Base;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Enums;

namespace FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts
{
    public class SleepingStatSummaryItem : StatSummaryItem
    {
        public TimeSpan DailySleepLength { get; }
        public TimeSpan OvernightSleepLength { get; }
        public TimeSpan NapSleepLength { get; }

        public List<DailyStatChartItem> DailyTotals { get; }
        public List<DailyStatChartItem> OvernightSessions { get; }
        public List<DailyStatChartItem> NapSessions { get; }
        
        public SleepingStatSummaryItem(ReportData reportData, ReportDailyAverageOrMedianData dailyData)
        {
            //Set Up Props
            ActivityMenuItem = ValidMenuItems.Sleeping;

            // Sums every sleeping regardless of SleepType, so a record that is neither NightSleep
            // nor Nap appears only in this series. A day's total can therefore exceed its
            // overnight plus nap points.
            DailyTotals = reportData.Sleepings.GroupBy(c => c.OccurredDate.Date)
                        .Select(g => new DailyStatChartItem()
                        {
                            Date = g.Key,
                            Amount = g.Sum(s => s.SessionLengthInMinutes)
                        })
                        .OrderBy(g => g.Date)
                        .ToList();

            OvernightSessions = reportData.Sleepings.Where(s => s.SleepType == SleepTypeEnum.NightSleep)
                .GroupBy(c => c.OccurredDate.Date)
                .Select(g => new DailyStatChartItem()
                {
                    Date = g.Key,
                    Amount = g.Sum(s => s.SessionLengthInMinutes)
                })
                .OrderBy(g => g.Date)
                .ToList();

            NapSessions = reportData.Sleepings.Where(s => s.SleepType == SleepTypeEnum.Nap)
               .GroupBy(c => c.OccurredDate.Date)
               .Select(g => new DailyStatChartItem()
               {
                   Date = g.Key,
                   Amount = g.Sum(s => s.SessionLengthInMinutes)
               })
               .OrderBy(g => g.Date)
               .ToList();
            
            // The minutes argument may exceed 59, so 150 minutes becomes 2 hours 30 minutes.
            NapSleepLength = new TimeSpan(0, dailyData.SleepingDailyNapTotalSessionsLengthMinutes, 0);
            OvernightSleepLength = new TimeSpan(0, dailyData.SleepingDailyNightSleepLengthInMinutes, 0);

            // The daily length is the sum of the nap and night-sleep figures rather than a
            // separate total from the daily data. For example, 120 nap minutes plus 600 night
            // minutes gives 12 hours.
            DailySleepLength = NapSleepLength + OvernightSleepLength;
        }
    }
}
