/*
 * A Xamarin.Forms stack panel whose hourly-pattern chart height follows the navigation page and
 * which disposes that chart when disposed.
 */
using System;
using DalbeTro.Common;
using DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts.AllFeedings;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts
{
    public partial class AllFeedingsStatsPanel : StackLayout, IDisposable
    {
        public AllFeedingsStatsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Recomputed on each read as 65% of the navigation page height; for example, a 1000-unit
        /// page gives 650.
        /// </summary>
        public double HourlyPatternHeight => App.NavigationPage.Height * 0.65;

        public void Dispose()
        {
            HourlyPatternChart.Dispose();
        }
    }
}
