/*
 * Builds the pumping summary. A sessions-per-day series and an amount-per-day series are derived
 * from the raw pumping records, grouped by calendar date and sorted ascending. The headline
 * per-day figures are copied from the precomputed daily data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts.Base;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts
{
    public class PumpingStatSummaryItem : StatSummaryItem
    {
        public bool UseMetric { get; }

        public decimal TotalSessionsPerDay { get; }
        public decimal DailyAmount { get; }

        public List<DailyStatChartItem> SessionsPerDay { get; }
        public List<DailyStatChartItem> DailyAmounts { get; }

        public PumpingStatSummaryItem(ReportData reportData, ReportDailyAverageOrMedianData dailyData, bool useMetric)
        {
            // Must be assigned before the DailyAmounts query, whose lambda reads UseMetric while
            // ToList runs it inside this constructor.
            UseMetric = useMetric;

            //Set up
            ActivityMenuItem = ValidMenuItems.Pumping;
            SessionsPerDay = reportData.Pumpings.GroupBy(t => t.OccurredDate.Date)
                    .Select(g => new DailyStatChartItem()
                    {
                        Date = g.Key,
                        Amount = g.Count()
                    })
                    .OrderBy(g => g.Date)
                    .ToList();

            DailyAmounts = reportData.Pumpings.GroupBy(b => b.OccurredDate.Date)
                        .Select(g => new DailyStatChartItem()
                        {
                            Date = g.Key,
                            Amount = g.Sum(b => MathHelpers.NormalizeAmount(b.TotalAmount, b.IsMetric, UseMetric))
                        })
                        .OrderBy(g => g.Date)
                        .ToList();

            TotalSessionsPerDay = dailyData.PumpingSessionsPerDay;
            DailyAmount = dailyData.PumpingAmountPerDay;
        }
    }
}
