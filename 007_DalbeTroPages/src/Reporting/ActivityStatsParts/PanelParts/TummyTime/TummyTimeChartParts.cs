using DalbeTro.Pages.Reporting.ActivityStatsParts.Base.Chart;
using Xamarin.Forms;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts.TummyTime
{
    /// <summary>
    /// Daily chart of tummytime: DailyAmountChartItems.
    /// </summary>
    public class DailyDurations : ChartPanelPartBase
    {
        public DailyDurations()
        {
            SetColumnChart("DailyAmountChartItems.DailyItems");
        }
    }

    /// <summary>
    /// Daily chart of tummytime: DailyCountChartItems.
    /// </summary>
    public class DailySessionCounts : ChartPanelPartBase
    {
        public DailySessionCounts()
        {
            SetColumnChart("DailyCountChartItems.DailyItems");
        }
    }

    /// <summary>
    /// When in the day each session of tummytime ran, day by day.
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
}
