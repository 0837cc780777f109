/*
 * Bundles one series bucketed three ways, per day, per week and per month, for charting.
 */
using System.Collections.Generic;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ChartHelpers
{
    public class DailyWeeklyMonthlyChartItems<T>
    {
        public List<T> DailyItems { get; set; }

        public List<T> WeeklyItems { get; set; }

        public List<T> MonthlyItems { get; set; }
    }
}
