/*
 * The page keeps its busy UI in step with the view model's IsBusy flag. On each appearance it
 * applies the current state and subscribes to PropertyChanged, then unsubscribes on disappearance
 * so handlers don't pile up across appearances. On the first appearance only, it prefills name and
 * email from the registration service's stored authentication profile. BindingContext must already
 * be a RegisterAccountViewModel when the page appears, or the casts fail.
 */
using System.ComponentModel;
using GalaSoft.MvvmLight;
using FenraVel.Common.PCL.Contracts.Models.Authentication;
using FenraVel.Common.Services;
using FenraVel.Resx.Settings.StartUp;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.Settings.StartUp;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.StartUp
{
    public partial class RegisterAccountPage : cBasePage
    {
        #region Fields

        private DisplayURLInBrowserPageHelper _urlHelper;
        /// <summary>
        /// Cleared after the first OnAppearing, so the prefill runs once and returning to the page
        /// keeps the user's edits.
        /// </summary>
        private bool _firstAppearing = true;

        #endregion




        #region Constructor

        public RegisterAccountPage()
        {
            InitializeComponent();

            // An empty title means pages pushed on top of this one show a back button without
            // text.
            NavigationPage.SetBackButtonTitle(this, "");
            GlobalServices.Analytics.TrackPageNavigation("Register Account");
        }

        #endregion



        #region Lifecycle

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var vm = (RegisterAccountViewModel) BindingContext;

            // Applies the current state right away, because the handler only reacts to later
            // changes.
            EnableDisableInterfaceBasedOnIsBusyProperty(vm);
            vm.PropertyChanged += OnVMPropertyChanged;

            if (_firstAppearing)
            {
                SetupInterfaceBasedOnAuthResult();
                _firstAppearing = false;
            }
        }

        private void SetupInterfaceBasedOnAuthResult()
        {
            AuthResult authResult = GlobalServices.RegistrationService.AuthResult;
            // With no stored result or profile, the fields keep whatever the view model already
            // holds.
            if (authResult?.AuthProfile == null)
            {
                return;
            }

            // Unlike the cast in OnAppearing, this check returns quietly when the context is
            // another type.
            if (!(BindingContext is RegisterAccountViewModel vm))
            {
                return;
            }

            AuthProfile profile = authResult.AuthProfile;

            vm.UserAccount.Name = profile.FirstName;
            // The profile's last name goes to the family account, not the user account.
            vm.FamilyAccount.Name = profile.Lastname;
            vm.UserAccount.Email = profile.Email;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((RegisterAccountViewModel)BindingContext).PropertyChanged -= OnVMPropertyChanged;
        }

        private void OnVMPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every other property change is ignored.
            if (e.PropertyName == nameof(RegisterAccountViewModel.IsBusy))
            {
                EnableDisableInterfaceBasedOnIsBusyProperty((RegisterAccountViewModel)sender);
            }
        }

        private void EnableDisableInterfaceBasedOnIsBusyProperty(RegisterAccountViewModel vm)
        {
            if (vm.IsBusy)
            {
                BusyIndicator.IsRunning    = true;
                BusyIndicator.IsVisible    = true;
                IsBusyPanel.IsVisible      = true;
                // Only dims the controls; nothing here sets IsEnabled.
                InputPanel.Opacity         = 0.5;
                RegisterAccountButton.Opacity = 0.5;
            }
            else
            {
                BusyIndicator.IsRunning    = false;
                BusyIndicator.IsVisible    = false;
                IsBusyPanel.IsVisible      = false;
                InputPanel.Opacity         = 1;
                RegisterAccountButton.Opacity = 1;
            }
        }

        #endregion


        #region Properties

        /// <summary>
        /// Created on first read, then the same instance is reused.
        /// </summary>
        public DisplayURLInBrowserPageHelper UrlHelper => _urlHelper ?? (_urlHelper = new DisplayURLInBrowserPageHelper());

        #endregion
    }
}
