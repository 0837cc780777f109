/*
 * A settings page that records a page-navigation event to analytics when constructed and asks its
 * bound view model to refresh reference groups each time it reappears after the first showing.
 */
using FenraVel.Common.PCL.ViewModels.Settings.Reporting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Resx.Settings.Reporting;
using static DalbeTro.Common.Constants;
using DalbeTro.Common.CustomControls.Base;
using CCLabel = DalbeTro.Common.CustomControls.Base.cLabel;
using FenraVel.Common.Services;

namespace DalbeTro.Pages.Settings.Reporting
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewReferenceDataReportingGroupsPage : cBasePage
	{
        /// <summary>
        /// Starts true so that only the first OnAppearing skips the refresh; it is cleared there
        /// and never set back.
        /// </summary>
        private bool _firstLoad = true;

        public ViewReferenceDataReportingGroupsPage ()
		{
            InitializeComponent ();
            GlobalServices.Analytics.TrackPageNavigation("Report Settings: View Reference Data Reporting Groups");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if(_firstLoad)
            {
                _firstLoad = false;
                return;
            }

            // If BindingContext is null or another type, the refresh is silently skipped.
            if(BindingContext is ViewReferenceDataReportingGroupsViewModel vm)
                vm.RefreshReferenceGroups();
        }
    }
}
