using DalbeTro.Pages.Reporting.ActivityStatsParts.Base.Chart;
using Xamarin.Forms;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts.BottleFeeding
{
    /// <summary>
    /// Daily chart of bottlefeeding: TotalDailyAmountChartItems.
    /// </summary>
    public class DailyAmounts : ChartPanelPartBase
    {
        public DailyAmounts()
        {
            SetColumnChart("TotalDailyAmountChartItems.DailyItems");
        }
    }

    /// <summary>
    /// Daily chart of bottlefeeding: TotalDailyCountChartItems.
    /// </summary>
    public class DailyBottleCounts : ChartPanelPartBase
    {
        public DailyBottleCounts()
        {
            SetColumnChart("TotalDailyCountChartItems.DailyItems");
        }
    }

    /// <summary>
    /// When in the day each session of bottlefeeding ran, day by day.
    /// </summary>
    public class HourlyPattern : ChartPanelPartBase
    {
        private readonly HourlyPatternChartManager _chart = new HourlyPatternChartManager();

        public HourlyPattern()
        {
            _chart.SetBinding(HourlyPatternChartManager.BP_HourlyPatternSessionsProperty, "AllHourlyPatternItems");
            Content = _chart;
        }

        public override void EnableFullScreenMode(object bindingContext)
        {
            base.EnableFullScreenMode(bindingContext);
            _chart.EnableFullScreenMode(bindingContext);
        }
    }
}
