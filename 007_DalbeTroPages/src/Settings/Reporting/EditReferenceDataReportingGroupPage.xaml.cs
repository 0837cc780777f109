/*
 * Xamarin.Forms code-behind that builds its compiled XAML layout on construction, then reports the
 * page visit to the shared analytics service.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalbeTro.Common;
using FenraVel.Resx.Settings.Reporting;

namespace DalbeTro.Pages.Settings.Reporting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditReferenceDataReportingGroupPage : global::DalbeTro.Common.CustomControls.Base.cBasePage
    {
        public EditReferenceDataReportingGroupPage()
		{
			InitializeComponent ();

            // Runs once per page instance, so returning to an existing instance of this page
            // records no new navigation event.
            FenraVel.Common.Services.GlobalServices.Analytics.TrackPageNavigation("Report Settings: Edit Reference Data Reporting Groups");
        }
	}
}
