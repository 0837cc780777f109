/*
 * Keeps the invite-member page's busy display in step with its view model. The page records a
 * navigation event when built, listens to the view model's property changes only while it is on
 * screen, and redraws the busy state whenever IsBusy changes.
 */
using FenraVel.Common.PCL.ViewModels.Settings.Sharing;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Base;
using System.ComponentModel;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.Sharing
{
    public partial class InviteMemberPage : cBasePage
    {
        public InviteMemberPage()
        {
            InitializeComponent();
            // Runs once per page instance, so the event counts pages built, not times shown.
            GlobalServices.Analytics.TrackPageNavigation("InviteMember");
        }

        /// <summary>
        /// BindingContext must already be an InviteMemberViewModel here, or the cast throws.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((InviteMemberViewModel)this.BindingContext).PropertyChanged += OnVMPropertyChanged;
        }

        /// <summary>
        /// Removing the handler keeps appearances paired, so showing the page again adds no second
        /// handler.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((InviteMemberViewModel)this.BindingContext).PropertyChanged -= OnVMPropertyChanged;
        }

        private void OnVMPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(InviteMemberViewModel.IsBusy))
            {
                // While busy, the spinner and overlay panel show and both panels dim to half
                // opacity; when not busy, these are reversed.
                if ((sender as InviteMemberViewModel).IsBusy)
                {
                    this.BusyIndicator.IsRunning = true;
                    this.BusyIndicator.IsVisible = true;
                    this.IsBusyPanel.IsVisible = true;
                    this.InputPanel.Opacity = 0.5;
                    this.InviteButtonsPanel.Opacity = 0.5;
                    this.IsBusyPanel.IsVisible = true;
                }
                else
                {
                    this.BusyIndicator.IsRunning = false;
                    this.BusyIndicator.IsVisible = false;
                    this.InputPanel.Opacity = 1;
                    this.InviteButtonsPanel.Opacity = 1;
                    this.IsBusyPanel.IsVisible = false;
                }
            }
        }
    }
}
