/*
 * Shows a modal page on Android that asks the user to allow scheduled notifications and closes it
 * once permission is granted or the user skips. The bindable CanPromptInAppForPermission flag is
 * re-queried from the device permission service at construction, on each appearance, after an app
 * resume that finds permission still off, and after a request that leaves it off. Closing always
 * goes through PopPage, which dismisses the modal at most once, then broadcasts
 * ShowEnablePermissionFinishedMessage and refreshes the locator's permission flags.
 * CalledFromUpdate can swap the description text for an update-specific one.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.Services;
using DalbeTro.Common;
using DalbeTro.Common.Messages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Pages.Settings.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnableScheduleNotificationForAndroidPage : cBasePage
    {
        /// <summary>
        /// Resolved once in the constructor; every permission query and request on this page goes
        /// through it.
        /// </summary>
        private IDevicePermissionService _devicePermissionService;

        /// <summary>
        /// Set by the first PopPage call so any later call returns early, since the resume handler
        /// and the request flow can both try to close the same modal.
        /// </summary>
        private bool _pagePopped;
        private bool _canPromptInAppForPermission;

        public EnableScheduleNotificationForAndroidPage()
        {
            _devicePermissionService = App.CommonBootStrapper.Container.Resolve<IDevicePermissionService>();

            RefreshInitialPromptFlag();

            InitializeComponent();
            RegisterMessages();
        }

        private void RegisterMessages()
        {
            // On each app resume the permission is checked again: if it is enabled the page closes
            // with true, otherwise the prompt flag is recomputed.
            Messenger.Default.Register<ApplicationResumingMessage>(this, (ApplicationResumingMessage m) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {

                    bool isPermissionEnabled = await _devicePermissionService.IsSchedulingOfNotificationsEnabled(true);

                    if (isPermissionEnabled)
                    {
                        await PopPage(isPermissionEnabled: true);
                    }
                    else
                    {
                        RefreshInitialPromptFlag();
                    }
                });
            });
        }

        protected override void OnAppearing()
        {
            RefreshInitialPromptFlag();

            base.OnAppearing();
        }

        private void RefreshInitialPromptFlag()
        {
            // The query runs inside a main-thread callback, so this method returns before the flag
            // is updated; the setter then raises its property-changed notification from that
            // callback.
            Device.BeginInvokeOnMainThread(async () =>
            {
                CanPromptInAppForPermission = await _devicePermissionService.CanPromptInAppForPermission(PermissionTypeEnum.ScheduleNotification);
            });
        }

        public bool CanPromptInAppForPermission
        {
            get { return _canPromptInAppForPermission; }
            set
            {
                // Unchanged values return early so bindings are only notified on a real change.
                if (value == _canPromptInAppForPermission)
                {
                    return;
                }
                _canPromptInAppForPermission = value;
                OnPropertyChanged();
            }
        }

        public Command RequestPermissionCommand
        {
            get
            {
                // Each read of the property builds a new Command instance.
                return new Command(async () =>
                {
                    await RequestPermission();
                });
            }
        }

        private async Task RequestPermission()
        {
            try
            {
                await _devicePermissionService.RequestScheduleNotificationPermission();
            }
            catch (Exception ex)
            {
                // Uses the inner exception's message when one exists, otherwise the outer
                // exception's message.
                var innerExceptionMessage = ex.InnerException != null
                    ? ex.InnerException.Message
                    : ex.Message;

                GlobalServices.NotificationService.DisplayMessage(FenraVel.Resx.Shared.Locale_Shared.Notification_Error_Reason + Environment.NewLine + innerExceptionMessage, FenraVel.Resx.Locale_Main.GenericErrorOccurred_NotificationCaption);
            }
            // Runs whether or not the request threw, so a failed request still rechecks the
            // permission and refreshes the prompt flag.
            await CheckIfPermissionIsEnabled().ConfigureAwait(false);
        }

        private async Task CheckIfPermissionIsEnabled()
        {
            if (await _devicePermissionService.IsSchedulingOfNotificationsEnabled(true))
            {
                // Reminder notifications are refreshed before the page closes, now that scheduling
                // is allowed.
                await GlobalServices.ReminderEngine.RefreshReminderNotificationsAsync();

                await PopPage(true);
            }
            else
            {
                RefreshInitialPromptFlag();
            }
        }

        private async Task PopPage(bool isPermissionEnabled)
        {
            if (_pagePopped)
            {
                return;
            }
            _pagePopped = true;

            await Navigation.PopModalAsync();

            // The finished message and the flag refresh wait 250 ms after the modal is dismissed.
            await Task.Delay(250);

            Messenger.Default.Send(new ShowEnablePermissionFinishedMessage(isPermissionEnabled));

            App.Locator.RefreshAreReminderNotificationDevicePermissionsEnabledFlags();
        }

#region Commands
        public Command SkipCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await PopPage(isPermissionEnabled: false);
                    // The analytics event is recorded only after the pop completes.
                    GlobalServices.Analytics.TrackEvent("EventReminders", "EnableRemindersSkipped", null);
                });
            }
        }
#endregion
        public void CalledFromUpdate()
        {
            // Replaces the default description with the update-version text.
            DescriptionLabel.Text = FenraVel.Resx.Notifications.Locale_EnableScheduleNotifications_Android.Description_UpdateVersion;
        }
    }
}
