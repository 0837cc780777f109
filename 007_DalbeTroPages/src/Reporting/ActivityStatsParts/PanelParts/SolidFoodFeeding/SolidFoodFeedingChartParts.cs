using DalbeTro.Pages.Reporting.ActivityStatsParts.Base.Chart;
using Xamarin.Forms;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts.SolidFoodFeeding
{
    /// <summary>
    /// Daily chart of solid food feedings: feedings per day.
    /// </summary>
    public class DailyCounts : ChartPanelPartBase
    {
        public DailyCounts()
        {
            SetColumnChart("DailyCountChartItems.DailyItems");
        }
    }

    /// <summary>
    /// When in the day each solid food feeding happened, day by day.
    /// </summary>
    public class HourlyPattern : ChartPanelPartBase
    {
        private readonly HourlyPatternChartManager _chart = new HourlyPatternChartManager();

        public HourlyPattern()
        {
            _chart.SetBinding(HourlyPatternChartManager.BP_HourlyPatternSessionsProperty, "HourlyPatternFeedings");
            Content = _chart;
        }

        public override void EnableFullScreenMode(object bindingContext)
        {
            base.EnableFullScreenMode(bindingContext);
            _chart.EnableFullScreenMode(bindingContext);
        }
    }
}
