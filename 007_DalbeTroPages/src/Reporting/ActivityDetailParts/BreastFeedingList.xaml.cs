/*
 * A Grid-based view whose layout and children come from companion XAML.
 */
namespace DalbeTro.Pages.Reporting.ActivityDetailParts {
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class BreastFeedingList : global::Xamarin.Forms.Grid {

		public BreastFeedingList() {
			// Builds the XAML children; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
