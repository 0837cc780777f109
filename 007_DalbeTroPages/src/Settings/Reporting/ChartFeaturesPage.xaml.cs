/*
 * Builds the compiled XAML layout for the chart features settings page and logs an analytics
 * navigation event each time an instance is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.Services;
using static DalbeTro.Common.Constants;

namespace DalbeTro.Pages.Settings.Reporting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChartFeaturesPage : cBasePage
    {
        public ChartFeaturesPage()
        {
            InitializeComponent();
            // Runs once per constructed instance, so showing the same page again logs nothing.
            GlobalServices.Analytics.TrackPageNavigation("Report Settings: Chart Features");
        }
    }
}
