/*
 * Code-behind for a settings page that logs its own navigation when built and exposes a command
 * that opens the support email and logs the tap.
 */
using DalbeTro.Common;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Main.Parts
{
	public partial class DeleteProfilePage : cBasePage
	{
		public DeleteProfilePage()
		{
			InitializeComponent();

			// Track Page Navigation
			GlobalServices.Analytics.TrackPageNavigation("ProfileDelete");
		}

		/// <summary>
		/// Each read of this property creates a new Command instance.
		/// </summary>
		public Command ContactUsCommand => new Command(ContactUs);

		private void ContactUs()
		{
			App.Locator.MainSettingsViewModel.OpenContactSupportEmail();

			// Analaytics Event Tracking
			GlobalServices.Analytics.TrackEvent("Profile", "ContactUsTapped", null);
		}
	}
}
