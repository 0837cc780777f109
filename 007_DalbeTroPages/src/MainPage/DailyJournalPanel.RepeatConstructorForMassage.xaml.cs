/*
 * Builds this Grid panel from its compiled XAML layout when constructed.
 */
using FenraVel.Common.PCL.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DailyJournalPanel : Grid
	{
		public DailyJournalPanel()
		{
			// Without this call, the children defined in XAML are never created.
			InitializeComponent();
		}
	}
}
