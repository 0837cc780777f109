namespace DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts.BreastFeeding
{
    /// <summary>
    /// Daily chart of breast feeding: sessions per day.
    /// </summary>
    public class DailySessionCounts : ChartPanelPartBase
    {
        public DailySessionCounts()
        {
            SetColumnChart("DailySessionCountChartItems.DailyItems");
        }
    }

    /// <summary>
    /// Daily chart of breast feeding: feeding minutes per day (left and right).
    /// </summary>
    public class FeedingDurations : ChartPanelPartBase
    {
        public FeedingDurations()
        {
            SetColumnChart("TotalDailyAmountChartItems.DailyItems");
        }
    }

    /// <summary>
    /// Daily chart of breast feeding: overall session minutes per day, pauses included.
    /// </summary>
    public class OverallDurations : ChartPanelPartBase
    {
        public OverallDurations()
        {
            SetColumnChart("TotalOverallDailyAmountChartItems.DailyItems");
        }
    }
}
