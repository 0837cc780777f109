/*
 * A Xamarin.Forms grid for the pumping part of an activity's detail view, built by
 * InitializeComponent in its constructor. It then adds the unit suffix that matches the user's
 * measurement setting to the amount header.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Resx.Reporting;
using FenraVel.Common.Services;
using FenraVel.Resx.Shared;

namespace DalbeTro.Pages.Reporting.ActivityDetailParts {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PumpingList : Grid {
		// Named elements that the hand-written InitializeComponent (PumpingList.InitializeComponent) assigns.
		private DalbeTro.Common.CustomControls.SubtleLabel DateLabel;
		private Grid AmountPanel;
		private DalbeTro.Common.CustomControls.SubtleLabel AmountHeaderLabel;

		// State of the compiled item templates that InitializeComponent creates.
		private sealed partial class DetailItemTemplate {
			internal object[] parentValues;
			internal PumpingList root;
		}

		private sealed partial class SummaryItemTemplate {
			internal object[] parentValues;
			internal PumpingList root;
		}

		public PumpingList() {
			// Must run first, because it assigns AmountHeaderLabel, which the next line uses.
			InitializeComponent();
			// With UseMetric true, the text is the header, a space and the milliliters suffix in
			// parentheses; otherwise the fluid ounces suffix is used. The setting is read only
			// here, when the grid is built.
			AmountHeaderLabel.Text = Locale_ActivityDetail.Pumping_Amount_Section_HeaderLabel + " ("+
				(GlobalSettings.AppSettings.UserAccount.UseMetric? Locale_Shared.FluidMillilitersSuffix: Locale_Shared.FluidOuncesSuffix) + ")";
		}
	}
}
