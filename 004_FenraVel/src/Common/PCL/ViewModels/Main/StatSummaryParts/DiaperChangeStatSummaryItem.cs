/*
 * Builds the diaper summary. The per-day averages or medians come straight from the precomputed
 * daily data. Three chart series are counted from the raw diaper changes, each grouped by calendar
 * date and sorted ascending. A day with no matching change is left out of a series instead of
 * appearing as zero.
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
    public class DiaperChangeStatSummaryItem : StatSummaryItem
    {
        public decimal TotalPerDay { get; set; }
        public decimal WetPerDay { get; set; }
        public decimal DirtyPerDay { get; set; }

        public List<DailyStatChartItem> DailyCounts { get; set; }
        public List<DailyStatChartItem> DailyWetCounts { get; set; }
        public List<DailyStatChartItem> DailyDirtyCounts { get; set; }

        public DiaperChangeStatSummaryItem(ReportData reportData, ReportDailyAverageOrMedianData dailyData)
        {
            //Set Up
            ActivityMenuItem = ValidMenuItems.Diaper;

            //General Daily Data
            TotalPerDay = dailyData.DiapersDailyTotal;
            WetPerDay = dailyData.DiapersDailyWet;
            DirtyPerDay = dailyData.DiapersDailyDirty;

            DailyCounts = reportData.DiaperChanges.GroupBy(d => d.OccurredDate.Date)
                .Select(g => new DailyStatChartItem()
                    {
                        Date = g.Key,
                        Amount = g.Count()
                    })
                    .OrderBy(g => g.Date)
                    .ToList();

            // A change counts as wet when it is flagged as a leak, whatever its type, or when it
            // is typed Wet or WetAndDirty. WetAndDirty also counts as dirty below, so a day with
            // one Wet, one Dirty and one WetAndDirty change gives total 3, wet 2 and dirty 2.
            DailyWetCounts = reportData.DiaperChanges.Where(d => d.IsDiaperLeak || d.Type == DiaperChangeTypeEnum.Wet || d.Type == DiaperChangeTypeEnum.WetAndDirty)
                .GroupBy(d => d.OccurredDate.Date)
                .Select(g => new DailyStatChartItem()
                {
                    Date = g.Key,
                    Amount = g.Count()
                })
                .OrderBy(g => g.Date)
                .ToList();

            // Leaks are not counted here unless the change is also typed Dirty or WetAndDirty.
            DailyDirtyCounts = reportData.DiaperChanges.Where(d => d.Type == DiaperChangeTypeEnum.Dirty || d.Type == DiaperChangeTypeEnum.WetAndDirty)
                .GroupBy(d => d.OccurredDate.Date)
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
