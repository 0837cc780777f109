using System.ComponentModel;
using System.Threading.Tasks;

using DalbeTro.ThemeResources;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;

namespace DalbeTro
{
    /// <summary>
    /// The view model locator with what the pages of this app add to it: the selected child's name
    /// and accent colour as the pages show them, a link invite waiting to be used, and the state
    /// of the device permissions reminders need.
    /// </summary>
    public class AppViewModelLocator : ViewModelLocator
    {
        /// <summary>
        /// The accent shown before a child exists (onboarding) or while one is being edited.
        /// </summary>
        private static readonly Color DefaultChildColor = Color.FromHex("#FFF28A11");

        private LinkInvite _linkInvite;
        private string _colorForOnboardingAndEditChild;
        private bool _areReminderNotificationDevicePermissionsEnabled = true;
        private bool _isDeviceSchedulingOfExactNotificationsEnabled = true;

        public AppViewModelLocator(IContainerLocator containerLocator)
            : base(containerLocator)
        {
            GlobalSettings.AppSettings.PropertyChanged += AppSettings_PropertyChanged;
        }

        public override void PostInit(bool isCalledFromBootReceiver = false)
        {
            base.PostInit(isCalledFromBootReceiver);

            if (!isCalledFromBootReceiver)
            {
                RefreshAreReminderNotificationDevicePermissionsEnabledFlags();
            }
        }

        /// <summary>
        /// An invite received through a link, kept until the join page uses it.
        /// </summary>
        public override LinkInvite LinkInvite
        {
            get => _linkInvite;
            set
            {
                if (_linkInvite == value) return;
                _linkInvite = value;
                RaisePropertyChanged(nameof(LinkInvite));
            }
        }

        public string SelectedChildName => GlobalSettings.AppSettings?.SelectedChild?.Name;

        public Color SelectedChildColor
        {
            get
            {
                var color = _colorForOnboardingAndEditChild ?? GlobalSettings.AppSettings?.SelectedChild?.Color;

                return string.IsNullOrWhiteSpace(color) ? DefaultChildColor : Color.FromHex(color);
            }
        }

        /// <summary>
        /// Uses the given colour as the selected child's accent until another child is selected.
        /// </summary>
        public void SetSelectedChildColorForOnboardingAndEditChild(string color)
        {
            _colorForOnboardingAndEditChild = color;
            RaisePropertyChanged(nameof(SelectedChildColor));
        }

        public bool AreReminderNotificationDevicePermissionsEnabled
        {
            get => _areReminderNotificationDevicePermissionsEnabled;
            private set
            {
                if (_areReminderNotificationDevicePermissionsEnabled == value) return;
                _areReminderNotificationDevicePermissionsEnabled = value;
                RaisePropertyChanged(nameof(AreReminderNotificationDevicePermissionsEnabled));
            }
        }

        public bool IsDeviceSchedulingOfExactNotificationsEnabled
        {
            get => _isDeviceSchedulingOfExactNotificationsEnabled;
            private set
            {
                if (_isDeviceSchedulingOfExactNotificationsEnabled == value) return;
                _isDeviceSchedulingOfExactNotificationsEnabled = value;
                RaisePropertyChanged(nameof(IsDeviceSchedulingOfExactNotificationsEnabled));
            }
        }

        /// <summary>
        /// Reminders need notifications shown and scheduled; exact scheduling is refreshed with them.
        /// </summary>
        public async void RefreshAreReminderNotificationDevicePermissionsEnabledFlags()
        {
            var permissionService = GlobalServices.DevicePermissionService;

            if (permissionService == null)
            {
                return;
            }

            var isDisplayEnabled = await permissionService.IsDisplayNotificationsEnabled().ConfigureAwait(false);
            var isSchedulingEnabled = await permissionService.IsSchedulingOfNotificationsEnabled(false).ConfigureAwait(false);

            AreReminderNotificationDevicePermissionsEnabled = isDisplayEnabled && isSchedulingEnabled;

            await RefreshExactSchedulingFlagAsync().ConfigureAwait(false);
        }

        public async void RefreshIsDeviceSchedulingOfExactNotificationsEnabledFlag()
        {
            await RefreshExactSchedulingFlagAsync().ConfigureAwait(false);
        }

        private async Task RefreshExactSchedulingFlagAsync()
        {
            var permissionService = GlobalServices.DevicePermissionService;

            if (permissionService == null)
            {
                return;
            }

            IsDeviceSchedulingOfExactNotificationsEnabled = await permissionService.IsSchedulingOfNotificationsEnabled(true).ConfigureAwait(false);
        }

        private void AppSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SelectedChild")
            {
                return;
            }

            _colorForOnboardingAndEditChild = null;

            RaisePropertyChanged(nameof(SelectedChildName));
            RaisePropertyChanged(nameof(SelectedChildColor));

            // The accent colours and the background follow the selected child.
            Device.BeginInvokeOnMainThread(ColorResourceManager.RefreshResources);
            Messenger.Default.Send(new RefreshBackImageMessage());
        }
    }
}
