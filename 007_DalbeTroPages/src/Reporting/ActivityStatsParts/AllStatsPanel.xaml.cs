/*
 * Stack layout that loads its XAML and exposes a height derived from the navigation page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts
{
    public partial class AllStatsPanel : StackLayout
    {
        public AllStatsPanel()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Recomputed on each read as 65% of the navigation page height; for example, 800 gives
        /// 520.
        /// </summary>
        public double HourlyPatternHeight => App.NavigationPage.Height * 0.65;
    }
}
