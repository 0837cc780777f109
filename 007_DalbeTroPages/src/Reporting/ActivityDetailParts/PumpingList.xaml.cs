using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Resx.Reporting;
using FenraVel.Common.Services;
using FenraVel.Resx.Shared;

namespace DalbeTro.Pages.Reporting.ActivityDetailParts {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PumpingList : Grid {
		public PumpingList() {
			InitializeComponent();
			// Runs after InitializeComponent, which creates AmountHeaderLabel. The unit is read
			// once here, so changing UseMetric later won't update an existing header.
			AmountHeaderLabel.Text = Locale_ActivityDetail.Pumping_Amount_Section_HeaderLabel + " ("+
				(GlobalSettings.AppSettings.UserAccount.UseMetric? Locale_Shared.FluidMillilitersSuffix: Locale_Shared.FluidOuncesSuffix) + ")";
		}
	}
}
