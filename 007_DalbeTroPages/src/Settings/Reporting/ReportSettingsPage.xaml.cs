/*
 * Acts as a menu for report settings: building it loads its XAML and logs one analytics page view,
 * and each of its four command properties pushes a newly built settings page onto the navigation
 * stack. The commands share no state apart from that stack and, for reporting groups, the app
 * locator.
 */
using FenraVel.Common.Services;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls.Base;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Reporting
{
    public partial class ReportSettingsPage : cBasePage
    {
        public ReportSettingsPage()
        {
            // This must run before anything touches the controls declared in the XAML.
            InitializeComponent();

            GlobalServices.Analytics.TrackPageNavigation("Report Settings");
        }

        public Command GeneralFeaturesCommand
        {
            // Each read builds a new Command, and each run creates a new page instead of reusing
            // one.
            get
            {
                return new Command(async () =>
                {
                    var page = new GeneralFeaturesPage();
                    await Navigation.PushAsync(page);
                });
            }
        }
        
        public Command DailyAverageCalculationCommand
        {
            get
            {
                return new Command(async () =>
                {
                    var page = new DailyAverageCalculationPage();
                    await Navigation.PushAsync(page);
                });
            }
        }

        public Command ChartFeaturesCommand
        {
            get
            {
                return new Command(async () =>
                {
                    var page = new ChartFeaturesPage();
                    await Navigation.PushAsync(page);
                });
            }
        }

        public Command ReportingGroupsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // The reset comes before the page is constructed, so nothing built afterwards
                    // sees the previous instance through this property.
                    App.Locator.ViewReferenceDataReportingGroupsViewModel = null; //always want a clean version of this viewmodel
                    var page = new ViewReferenceDataReportingGroupsPage();
                    await Navigation.PushAsync(page);
                });
            }
        }
    }
}
