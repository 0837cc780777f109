/*
 * Shows a busy overlay on this settings page while its view model reports work in progress. The
 * page subscribes to the view model's PropertyChanged when it appears and unsubscribes when it
 * disappears. BindingContext must already be a ManageMemberViewModel by OnAppearing.
 */
using FenraVel.Common.Services;
using FenraVel.Common.PCL.ViewModels.Settings.Sharing;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.Sharing
{
    public partial class ManageMemberPage : cBasePage
    {
        public ManageMemberPage()
        {
            InitializeComponent();

            GlobalServices.Analytics.TrackPageNavigation("ManageMemberPage");
        }

		#region On Appearing / On Disappearing

		protected override void OnAppearing()
		{
            base.OnAppearing();
            ((ManageMemberViewModel)BindingContext).PropertyChanged += OnVMPropertyChanged;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
            ((ManageMemberViewModel)BindingContext).PropertyChanged -= OnVMPropertyChanged;
		}
		#endregion
		
		private void OnVMPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsBusy changes are acted on; all other property notifications are ignored.
            if (e.PropertyName == nameof(ManageMemberViewModel.IsBusy))
            {
                if (((ManageMemberViewModel)sender).IsBusy == true)
                {
                    BusyIndicator.IsRunning = true;
                    BusyIndicator.IsVisible = true;
                    IsBusyPanel.IsVisible = true;
                    // Dims the controls behind the overlay instead of hiding them; the else branch
                    // sets opacity back to 1.
                    PageControlsPanel.Opacity = 0.6;
                }
                else
                {
                    BusyIndicator.IsRunning = false;
                    BusyIndicator.IsVisible = false;
                    IsBusyPanel.IsVisible = false;
                    PageControlsPanel.Opacity = 1;
                }
            }
        }
    }
}
