using DalbeTro.Pages.Reporting.ActivityStatsParts.Base.Chart;
using Xamarin.Forms;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts.Crying
{
    /// <summary>
    /// Daily chart of crying: DailyCountChartItems.
    /// </summary>
    public class DailySessionCounts : ChartPanelPartBase
    {
        public DailySessionCounts()
        {
            SetColumnChart("DailyCountChartItems.DailyItems");
        }
    }

    /// <summary>
    /// Daily chart of crying: SessionDurationChartItems.
    /// </summary>
    public class DailySessionDurations : ChartPanelPartBase
    {
        public DailySessionDurations()
        {
            SetColumnChart("SessionDurationChartItems.DailyItems");
        }
    }

    /// <summary>
    /// Daily chart of crying: DailyDurationChartItems.
    /// </summary>
    public class DailyOverallDurations : ChartPanelPartBase
    {
        public DailyOverallDurations()
        {
            SetColumnChart("DailyDurationChartItems.DailyItems");
        }
    }

    /// <summary>
    /// When in the day each session of crying ran, day by day.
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
