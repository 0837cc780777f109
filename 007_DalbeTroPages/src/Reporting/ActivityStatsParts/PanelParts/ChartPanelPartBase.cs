using System.Collections;
using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts
{
    /// <summary>
    /// A chart on an activity's stats page. A stat card shows it small; zoomed, it fills the zoom
    /// page in full-screen mode.
    /// </summary>
    public class ChartPanelPartBase : ContentView
    {
        public static readonly BindableProperty IsFullScreenModeProperty = BindableProperty.Create(nameof(IsFullScreenMode), typeof(bool), typeof(ChartPanelPartBase), false);

        public bool IsFullScreenMode
        {
            get => (bool)GetValue(IsFullScreenModeProperty);
            set => SetValue(IsFullScreenModeProperty, value);
        }

        public static bool GetIsFullScreenMode(BindableObject view) => (bool)view.GetValue(IsFullScreenModeProperty);

        public static void SetIsFullScreenMode(BindableObject view, bool value) => view.SetValue(IsFullScreenModeProperty, value);

        /// <summary>
        /// Shows the chart on its own page, bound to the stats it showed on its card.
        /// </summary>
        public virtual void EnableFullScreenMode(object bindingContext)
        {
            BindingContext = bindingContext;
            IsFullScreenMode = true;
        }

        /// <summary>
        /// One colour per kind of session on the hourly pattern chart.
        /// </summary>
        public static Color GetFillColorForHourlyPatternItem(HourlyPatternChartItem item)
        {
            switch (item.Type)
            {
                case ChartItemTypeEnum.BreastFeedingLeft:
                case ChartItemTypeEnum.PumpingLeftOnly:
                case ChartItemTypeEnum.DiaperChangeWet:
                case ChartItemTypeEnum.BottleFeedingBreastMilk:
                case ChartItemTypeEnum.SleepingOvernight:
                    return Color.MediumSeaGreen;
                case ChartItemTypeEnum.BreastFeedingRight:
                case ChartItemTypeEnum.PumpingRightOnly:
                case ChartItemTypeEnum.DiaperChangeDirty:
                case ChartItemTypeEnum.BottleFeedingFormula:
                case ChartItemTypeEnum.SleepingNap:
                    return Color.SteelBlue;
                case ChartItemTypeEnum.BreastFeedingPaused:
                case ChartItemTypeEnum.SleepingInterruption:
                    return Color.LightGray;
                default:
                    return Color.Orange;
            }
        }

        /// <summary>
        /// Day labels on the date axis: the day of the month for ranges up to a month, the month
        /// and day for longer ones.
        /// </summary>
        public static string GetHourlyPatternDateChartAxisLabelFormat(StatViewModelPartBase bindingContext)
        {
            if (bindingContext == null)
                return "dd";
            return (bindingContext.RangeEnd - bindingContext.RangeStart).TotalDays > 31 ? "MMM dd" : "dd";
        }

        /// <summary>
        /// The chart of a card: one column per day of the list at itemsPath (Date against Value).
        /// </summary>
        protected void SetColumnChart(string itemsPath)
        {
            var series = new ColumnSeries { XBindingPath = "Date", YBindingPath = "Value" };
            series.SetBinding(ChartSeries.ItemsSourceProperty, itemsPath);
            series.SetDynamicResource(ChartSeries.ColorProperty, "ColorPrimary");
            var chart = new SfChart
            {
                PrimaryAxis = new DateTimeAxis { ShowMajorGridLines = false },
                SecondaryAxis = new NumericalAxis()
            };
            chart.Series.Add(series);
            Content = chart;
        }
    }
}
