using DalbeTro.Pages.Reporting.ActivityStatsParts.Base.Chart;
using Xamarin.Forms;
using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts;
using Syncfusion.SfChart.XForms;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts.Sleeping
{
    /// <summary>
    /// Daily chart of sleeping: TotalDailyAmountChartItems.
    /// </summary>
    public class DailyDurations : ChartPanelPartBase
    {
        public DailyDurations()
        {
            SetColumnChart("TotalDailyAmountChartItems.DailyItems");
        }
    }

    /// <summary>
    /// When in the day each session of sleeping ran, day by day.
    /// </summary>
    public class HourlyPattern : ChartPanelPartBase
    {
        private readonly HourlyPatternChartManager _chart = new HourlyPatternChartManager();

        public HourlyPattern()
        {
            _chart.SetBinding(HourlyPatternChartManager.BP_HourlyPatternSessionsProperty, "HourlyPatternSessions");
            Content = _chart;
        }

        public override void EnableFullScreenMode(object bindingContext)
        {
            base.EnableFullScreenMode(bindingContext);
            _chart.EnableFullScreenMode(bindingContext);
        }
    }

    /// <summary>
    /// How long the baby was awake between sleeps, day by day: one column series per wake window
    /// of the day (first, second ...).
    /// </summary>
    public class WakeWindowDurations : ChartPanelPartBase
    {
        private readonly SfChart _chart = new SfChart
        {
            PrimaryAxis = new DateTimeAxis { ShowMajorGridLines = false },
            SecondaryAxis = new NumericalAxis()
        };

        public WakeWindowDurations()
        {
            Content = _chart;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _chart.Series.Clear();
            var seriesData = (BindingContext as SleepingStatViewModelPart)?.WakeWindowSeriesData;
            if (seriesData == null)
                return;
            foreach (var window in seriesData)
                _chart.Series.Add(new ColumnSeries { ItemsSource = window.Value, XBindingPath = "Date", YBindingPath = "Value", Label = (window.Key + 1).ToString() });
        }
    }
}
