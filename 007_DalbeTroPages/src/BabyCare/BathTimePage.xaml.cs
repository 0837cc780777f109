/*
 * Bath-time page built from compiled XAML, whose constructor loads its markup and then runs
 * inherited post-initialization.
 */
using DalbeTro.Common;
using DalbeTro.Pages.Base;
using DalbeTro.Pages.BabyCare.InputPanels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.BabyCare
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BathTimePage : ActivityMaintenancePage
  {
		public BathTimePage ()
		{
			InitializeComponent ();

			// Runs after InitializeComponent, so the controls declared in XAML already exist when
			// PostInit runs.
			PostInit();
		}
	}
}
