using System;
using System.Reactive.Linq;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.AppCenter.Analytics;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.Services;
using FenraVel.Resx;
using FenraVel.Resx.Notifications;
using FenraVel.Resx.Shared;
using DalbeTro.Common.Messages;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.Main
{
    public partial class EnableNotificationsForiOSPage : Common.CustomControls.Base.cBasePage
    {
        private readonly INotificationConfigService _notificationConfigService;

        private bool _pagePopped;
        private bool _isInitialPrompt;

        public EnableNotificationsForiOSPage()
        {
            _notificationConfigService = App.CommonBootStrapper.Container.Resolve<INotificationConfigService>();

            RefreshInitialPromptFlag();

            InitializeComponent();

            RegisterMessages();
        }

        private void RegisterMessages()
        {
            // Registered with this page as recipient; the handler runs on the main thread because
            // it may pop the page and update bound properties.
            Messenger.Default.Register<ApplicationResumingMessage>(this, m =>
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // sometimes on iOS, needs a refresh when app is coming back and user has enabled notification in their iOS's settings
                    var areNotificationsEnabled = await _notificationConfigService.IsNotificationsEnabled();

                    if (areNotificationsEnabled)
                    {
                        await PopPage(true);
                    }
                    else
                    {
                        RefreshInitialPromptFlag();
                    }
                }));
        }

        protected override void OnAppearing()
        {
            RefreshInitialPromptFlag();

            base.OnAppearing();
        }

        private void RefreshInitialPromptFlag()
        {
            // The service call is async, so the flag is set later on the main thread; until it
            // completes, IsInitialPrompt keeps its previous value (false on first construction).
            Device.BeginInvokeOnMainThread(async () =>
            {
                var wasInitialPromptDisplayed = await _notificationConfigService.WasInitialPromptForNotificationDisplayed();
                IsInitialPrompt = !wasInitialPromptDisplayed;
            });
        }

        public bool IsInitialPrompt
        {
            get => _isInitialPrompt;
            set
            {
                // Raises PropertyChanged only on a real change, which switches the XAML between
                // the first-time prompt and the settings instructions.
                if (value == _isInitialPrompt) return;

                _isInitialPrompt = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A new Command is built on every read; both visible buttons bind to it, whichever prompt
        /// is shown.
        /// </summary>
        public Command EnableNotificationsCommand => new Command(async () => await EnableNotifications());

        private async System.Threading.Tasks.Task EnableNotifications()
        {
            try
            {
                // show the modal OS prompt for user to activate the notifications
                await _notificationConfigService.RequestNotificationPermission();
            }
            catch (Exception e)
            {
                // Prefer the inner exception's message when there is one, otherwise the outer
                // message.
                var errorReason = e.InnerException != null ? e.InnerException.Message : e.Message;

                GlobalServices.NotificationService.DisplayMessage(Locale_Shared.Notification_Error_Reason + Environment.NewLine + errorReason, Locale_Main.GenericErrorOccurred_NotificationCaption);
            }

            // check if they are enabled again (ApplicationResume message might have done the call already)
            await CheckIfNotificationsEnabled().ConfigureAwait(false);
        }

        private async System.Threading.Tasks.Task CheckIfNotificationsEnabled()
        {
            var areNotificationsEnabled = await _notificationConfigService.IsNotificationsEnabled();

            if (areNotificationsEnabled)
            {
                await PopPage(true).ConfigureAwait(false);
            }
            else
            {
                RefreshInitialPromptFlag();
            }
        }

        private async System.Threading.Tasks.Task PopPage(bool isNotificationsEnabled)
        {
            // Guard against closing twice: the resume handler and the enable flow can both find
            // notifications enabled, so without it the modal would be popped twice and the
            // finished message sent twice.
            if (_pagePopped) return;

            _pagePopped = true;

            await Navigation.PopModalAsync(true);

            // The finished message goes out only after the modal has been dismissed, and after a
            // short pause of 250 ms, so listeners react once the page is gone.
            await System.Threading.Tasks.Task.Delay(250);

            Messenger.Default.Send(new EnableDeviceNotificationFinishedMessage(isNotificationsEnabled));

            App.Locator.RefreshIsDeviceSchedulingOfExactNotificationsEnabledFlag();
        }

        public Command SkipCommand => new Command(async () =>
        {
            await PopPage(false);

            // Tracked only after the page has been popped.
            GlobalServices.Analytics.TrackEvent("EventReminders", "EnableNotificationsSkipped");
        });
    }
}
