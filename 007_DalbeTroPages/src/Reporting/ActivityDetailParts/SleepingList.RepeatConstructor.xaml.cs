/*
 * Builds a Grid whose layout comes from its XAML markup, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting.ActivityDetailParts
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SleepingList : Grid
	{
		public SleepingList()
		{
			// Loads the XAML-defined children; they are not created until this runs.
			InitializeComponent();
		}
    }
}
