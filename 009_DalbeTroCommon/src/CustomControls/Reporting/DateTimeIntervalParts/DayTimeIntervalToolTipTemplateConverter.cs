/*
 * Builds the tooltip text for a chart item of a DateTimeIntervalSegmentedControl. When the control
 * has more than one series configuration, each visible series is searched for the item with the
 * same Category and Date. The search uses that series' list for the selected interval, which is
 * read by reflection from the control's BindingContext using the property names in
 * ChartSeriesConfiguration. Each match gives one "value : label" line. Otherwise only the item's
 * own value is shown. Values pass through the control's optional tooltip converter whenever it
 * returns non-null.
 */
using FenraVel.Common.PCL.ViewModels.Reporting;
using FenraVel.Common.PCL.ViewModels.Reporting.ChartHelpers;
using FenraVel.Models.Enums.Reporting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
namespace DalbeTro.Common.CustomControls.Reporting.DateTimeIntervalParts
{
    public class DayTimeIntervalToolTipTemplateConverter : BindableObject, IValueConverter
    {
        /// <summary>
        /// Held weakly so the converter does not keep the control alive; once the control is
        /// collected, Convert hands back its input unchanged.
        /// </summary>
        private readonly System.WeakReference<DateTimeIntervalSegmentedControl> _dateTimeIntervalSegmentedControl;

        public DayTimeIntervalToolTipTemplateConverter(DateTimeIntervalSegmentedControl dateTimeIntervalSegmentedControl)
        {
            _dateTimeIntervalSegmentedControl = new WeakReference<DateTimeIntervalSegmentedControl>(dateTimeIntervalSegmentedControl);
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a ChartItem, or arrives after the control is gone, falls
            // through to return the original value.
            if (value is ChartItem sourceChartItem && _dateTimeIntervalSegmentedControl.TryGetTarget(out var dateTimeIntervalSegmentedControl))
            {
                var stringBuilder = new StringBuilder();

                if (dateTimeIntervalSegmentedControl.BP_ChartSeriesConfigurations.Count > 1)
                {
                    var tooltipBuilder = new StringBuilder();
                    foreach (var chartSeriesConfiguration in dateTimeIntervalSegmentedControl.BP_ChartSeriesConfigurations)
                    {
                        var chartSeries = chartSeriesConfiguration.ChartSeries;
                        if (chartSeries.IsVisible)
                        {
                            var displayName = chartSeries.Label;
                            // Matching is by Category and Date, so the same point in time is
                            // looked up in every series; a series with no match contributes no
                            // line.
                            var displayStep = GetSelectedIntervalList(dateTimeIntervalSegmentedControl, chartSeriesConfiguration).FirstOrDefault(c => c.Category == sourceChartItem.Category && c.Date == sourceChartItem.Date);
                            if (displayStep != null)
                            {
                                string stepValue = displayStep.Value.ToString();
                                var result = dateTimeIntervalSegmentedControl.BP_ToolTipValueConverter?.Convert(displayStep.Value, targetType, parameter, culture);
                                if (result != null)
                                {
                                    // The tooltip converter must return a string or null, since
                                    // its result is cast directly.
                                    stepValue = (string)result;
                                }
                                tooltipBuilder.AppendLine(@$"{stepValue} : {displayName}");
                            }
                        }
                    }
                    // The leading blank line is removed again by the final Trim.
                    stringBuilder.AppendLine();
                    stringBuilder.AppendLine(tooltipBuilder.ToString());
                }
                else
                {
                    // This branch covers zero or one configuration and formats only the hovered
                    // item's value.
                    string stepValue = sourceChartItem.Value.ToString();
                    var result = dateTimeIntervalSegmentedControl.BP_ToolTipValueConverter?.Convert(sourceChartItem.Value, targetType, parameter, culture);
                    if (result != null)
                    {
                        stepValue = (string)result;
                    }
                    stringBuilder.AppendLine(@$"{stepValue}");
                }

                // Trim strips outer blank lines: two matching series giving "12 : Steps" and "8 :
                // Sleep" yield those two lines with no leading or trailing newline.
                return stringBuilder.ToString().Trim();
            }
            return value;
        }

        /// <summary>
        /// Resolves a series' items for the selected interval. A non-blank
        /// DailyWeeklyMonthlyChartItems name takes precedence and is read as one combined object;
        /// otherwise one of three separate list properties is read. Names must exist on the
        /// BindingContext's runtime type, and an interval other than Daily, Weekly or Monthly
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private List<ChartItem> GetSelectedIntervalList(DateTimeIntervalSegmentedControl segmentedControl, ChartSeriesConfiguration seriesConfiguration)
        {
            var bindingContext = segmentedControl.BindingContext;
            if (!string.IsNullOrWhiteSpace(seriesConfiguration.DailyWeeklyMonthlyChartItems))
            {

                var dailyWeeklyMonthlyChartItems = bindingContext.GetType().GetProperty(seriesConfiguration.DailyWeeklyMonthlyChartItems).GetValue(bindingContext) as DailyWeeklyMonthlyChartItems<ChartItem>;
                switch (segmentedControl.BP_SelectedInterval)
                {
                    case DateTimeIntervalEnum.Daily:
                        return dailyWeeklyMonthlyChartItems.DailyItems;
                    case DateTimeIntervalEnum.Weekly:
                        return dailyWeeklyMonthlyChartItems.WeeklyItems;
                    case DateTimeIntervalEnum.Monthly:
                        return dailyWeeklyMonthlyChartItems.MonthlyItems;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            switch (segmentedControl.BP_SelectedInterval)
            {
                case DateTimeIntervalEnum.Daily:
                    return bindingContext.GetType().GetProperty(seriesConfiguration.DailyItems).GetValue(bindingContext) as List<ChartItem>;
                case DateTimeIntervalEnum.Weekly:
                    return bindingContext.GetType().GetProperty(seriesConfiguration.WeeklyItems).GetValue(bindingContext) as List<ChartItem>;
                case DateTimeIntervalEnum.Monthly:
                    return bindingContext.GetType().GetProperty(seriesConfiguration.MonthlyItems).GetValue(bindingContext) as List<ChartItem>;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only one-way conversion is supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
    /// <summary>
    /// Pairs a chart series with the names of BindingContext properties that hold its items per
    /// interval.
    /// </summary>
    public class ChartSeriesConfiguration : BindableObject
    {

        /// <summary>
        /// Bindable so the series can be assigned through a binding; it defaults to null.
        /// </summary>
        public static readonly BindableProperty ChartSeriesProperty = BindableProperty.Create("ChartSeries", typeof(ChartSeries), typeof(ChartSeriesConfiguration), default(object), BindingMode.OneWay);

        public ChartSeries ChartSeries
        {
            get
            {
                return (ChartSeries)GetValue(ChartSeriesProperty);
            }
            set
            {
                SetValue(ChartSeriesProperty, value);
            }
        }

        /// <summary>
        /// These hold property names, not data, and are read only when DailyWeeklyMonthlyChartItems
        /// is null or whitespace.
        /// </summary>
        public string DailyItems { get; set; }
        public string WeeklyItems { get; set; }
        public string MonthlyItems { get; set; }
        public string DailyWeeklyMonthlyChartItems { get; set; }
    }
}
