using System;
using System.ComponentModel;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.PCL.ViewModels.MilkBank;
using FenraVel.Common.Services;
using FenraVel.Resx.MilkBank;
using DalbeTro.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.MilkBank
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MilkBankMainSettingsPage : cBasePage
    {
        private readonly MilkBankSettingsViewModel _vm;
        private bool _showForDonationCheckbox;

        public MilkBankMainSettingsPage()
        {
            InitializeComponent();

            // The view model comes from the XAML BindingContext set by InitializeComponent, so it
            // is null if the locator has none.
            _vm = BindingContext as MilkBankSettingsViewModel;

            // Subscribe to VM events, so we can refresh the checkbox value
            if (_vm != null)
            {
                _vm.PropertyChanged += ViewModel_PropertyChanged;

                // We may have already had the Settings returned from the network call. If so, refresh the
                // checkbox value now. If not, we'll do it later when we receive it.
                if (_vm.Settings != null)
                {
                    RefreshShowForDonationCheckbox();
                }
            }

            GlobalServices.Analytics.TrackPageNavigation("MilkBankSettings");
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page was removed, so the handler is detached to stop the
            // long-lived view model keeping this page alive.
            if (Parent == null && _vm != null)
            {
                _vm.PropertyChanged -= ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MilkBankSettingsViewModel.Settings) && _vm != null)
            {
                RefreshShowForDonationCheckbox();
            }
        }

        private void RefreshShowForDonationCheckbox()
        {
            // Settings must be non-null here; both callers reach this only once Settings has been
            // assigned.
            ShowForDonationCheckbox = !_vm.Settings.HideForDonationCheckbox;
        }

        /// <summary>
        /// Each read of these properties builds a new Command; the bindings read them once per
        /// page.
        /// </summary>
        public Command ExpirationSettingsCommand => new Command(async () =>
        {
            // Load the existing settings copy onto the Copy for the view model for editing
            await _vm.PrepSettingsForEdit();

            MilkBankExpirationSettingsPage page = new MilkBankExpirationSettingsPage();
            await Navigation.PushAsync(page);
        });

        public Command GoalSettingsCommand => new Command(async () =>
        {
            // Load the existing settings copy onto the Copy for the view model for editing
            await _vm.PrepSettingsForEdit();

            MilkBankGoalSettingsPage page = new MilkBankGoalSettingsPage();
            await Navigation.PushAsync(page);
        });

        public Command TipsAndInfoCommand => new Command(async () =>
        {
            MilkBankTipsAndInfoPage page = new MilkBankTipsAndInfoPage();
            await Navigation.PushAsync(page);
        });

        public Command MakeATransferCommand => new Command(async () =>
        {
            // Destroy the ViewModel so we get a fresh state
            App.Locator.MilkBankTransferViewModel = null;

            await NavigateToPage(GlobalConstants.Pages.MilkBank.MilkBankTransferPage);
        });

        public Command ViewWithdrawalHistoryCommand => new Command(async () =>
        {
            // Destroy the ViewModel so we get a fresh state
            App.Locator.MilkBankWithdrawalHistoryViewModel = null;

            await NavigateToPage(GlobalConstants.Pages.MilkBank.MilkBankWithdrawalHistoryPage);
        });

        public Command ViewTransferHistoryCommand => new Command(async () =>
        {
            // Destroy the ViewModel so we get a fresh state
            App.Locator.MilkBankTransferHistoryViewModel = null;

            await NavigateToPage(GlobalConstants.Pages.MilkBank.MilkBankTransferHistoryPage);
        });

        private async System.Threading.Tasks.Task NavigateToPage(string pageName)
        {
            await ((MilkBankSettingsViewModel)BindingContext).NavigationService.NavigateToAsync(pageName);
        }


        public bool ShowForDonationCheckbox
        {
            get { return _showForDonationCheckbox; }
            set
            {
                // Returning early on an unchanged value stops the refresh from Settings from
                // writing the same value straight back to the server.
                if (value == _showForDonationCheckbox) return;

                _showForDonationCheckbox = value;
                OnPropertyChanged();

                // The save runs fire-and-forget on a thread-pool thread, so the setter returns at
                // once and any exception from the save is not observed here. Several quick toggles
                // can start overlapping saves, each resyncing first.
                if (_vm != null)
                {
                    // Use Task.Run() to avoid deadlock condition that can result if being called after being
                    //  disconnected from the network (eg. by flight mode). Really not sure why that would change
                    //  anything, but it does.
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        // Resync the settings to the VM to make sure we aren't clobbering any changes caused by
                        //  other settings pages.
                        await _vm.PrepSettingsForEdit();
                        // The view model stores the inverse of the switch: switch on means
                        // HideForDonationCheckbox is false. The captured value is used, not the
                        // field, so a later toggle does not alter this save.
                        _vm.SettingsForEdit.HideForDonationCheckbox = !value;
                        await _vm.SaveSettings(false);

                    });
                }
            }
        }
    }
}
