/*
 * Shows a XAML-defined settings page and logs an analytics navigation event each time one is
 * constructed.
 */
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.Services;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Reporting
{
    public partial class DailyAverageCalculationPage : cBasePage
    {
        public DailyAverageCalculationPage()
        {
            // Builds the controls declared in the page's XAML before the analytics call runs.
            InitializeComponent();

            // Track navigation to this screen by name
            GlobalServices.Analytics.TrackPageNavigation("Report Settings: Daily Averages Calculation");
        }
    }
}
