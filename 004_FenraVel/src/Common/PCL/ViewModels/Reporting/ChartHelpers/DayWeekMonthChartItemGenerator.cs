using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Resx.Reporting;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ChartHelpers
{
    /// <summary>
    /// Base class for generating day, week, and month chart items.
    /// Subclass this class to customize how to retrieve the list of data on each date.
    /// </summary>
    public class DayWeekMonthChartItemGenerator<T>
        where T : IActivity
    {
        /// <summary>
        /// Above this many days, daily labels show the month instead of the weekday.
        /// </summary>
        private const int ChartLabelUpperDayLimitBeforeSwitchToMonthLabel = 30;
        protected readonly ReportData ReportData;
        private readonly DateTime _rangeStart;
        private readonly DateTime _rangeEnd;

        /// <summary>
        /// Initialize an instance of the class
        /// </summary>
        public DayWeekMonthChartItemGenerator(DateTime rangeStart, DateTime rangeEnd, ReportData reportData)
        {
            this.ReportData = reportData;
            this._rangeStart = rangeStart;
            this._rangeEnd = rangeEnd;
        }

        /// <summary>
        /// By default it returns activities occurred on the given date.
        /// To include from other property (e.g. for sleeping: use the EndedAt property)
        /// </summary>
        protected virtual IEnumerable<T> GetDataForDate(DateTime d)
        {
            // Compares against d directly, so d must be midnight or nothing matches.
            return this.ReportData.Activities.OfType<T>().Where(ad => ad.OccurredDate.Date == d);
        }

        /// <summary>
        /// Generate DailyWeeklyMonthlyChartItems according to the specified dailyFunc and weeklyMonthlyFunc
        /// </summary>
        public DailyWeeklyMonthlyChartItems<ChartItem> GenerateDailyWeeklyMonthlyChartItems(Func<IEnumerable<T>, decimal> dailyFunc, Func<List<ChartItem>, decimal> weeklyMonthlyFunc)
        {
            var output = new DailyWeeklyMonthlyChartItems<ChartItem>();

            var allDates = this.GetAllDates();

            var dailyFormat = string.Concat("ddd", Environment.NewLine, "dd");
            // With 31 or more dates, a label like "Mon\n03" would repeat weekdays confusingly, so
            // "Jan\n03" is used instead.
            if (allDates.Count > ChartLabelUpperDayLimitBeforeSwitchToMonthLabel)
            {
                dailyFormat = string.Concat("MMM", Environment.NewLine, "dd");
            }

            var dailyItems = allDates
                .Select(d => new ChartItem { Category = d.ToString(dailyFormat), Value = dailyFunc(GetDataForDate(d)), Date = d.Date })
                .ToList();

            output.DailyItems = dailyItems;

            var uiCulture = CultureInfo.CurrentUICulture;

            // Buckets by week number only, ignoring the year. Late December and early January days
            // that share a week number merge into one bucket. The first day of the week follows
            // the UI culture.
            output.WeeklyItems = dailyItems
                                 .GroupBy(
                                     d => uiCulture.Calendar.GetWeekOfYear(
                                         d.Date,
                                         CalendarWeekRule.FirstFourDayWeek,
                                         uiCulture.DateTimeFormat.FirstDayOfWeek)
                                     )
                                 .Select(
                                     g => new ChartItem
                                             {
                                                 Category = string.Format(Locale_Reporting_Shared.WeekOfYear_Chart_Tick_Label, g.Key),
                                                 Value = weeklyMonthlyFunc(g.ToList())
                                             }
                                     )
                                 .ToList();
            // Buckets by month name only, so the same month in different years merges. Names are
            // formatted in the current culture.
            output.MonthlyItems =
                output.DailyItems
                      .GroupBy(ci => ci.Date.ToString("MMM"))
                      .Select(g => new ChartItem { Category = g.Key, Value = weeklyMonthlyFunc(g.ToList()) })
                      .ToList();

            return output;
        }

        /// <summary>
        /// Gets the dates to be put in the chart
        /// </summary>
        private List<DateTime> GetAllDates()
        {
            var output = new List<DateTime>();

            // Both ends are inclusive: a range of the 1st through the 7th yields 7 dates. If start
            // is after end, the list is empty. Time of day is kept from _rangeStart.
            for (var d = this._rangeStart; d <= this._rangeEnd; d = d.AddDays(1))
            {
                output.Add(d);
            }

            return output;
        }
    }
}
