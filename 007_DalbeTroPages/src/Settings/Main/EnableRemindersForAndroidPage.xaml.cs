using System;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.Services;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls.Base;
using GalaSoft.MvvmLight.Messaging;
using DalbeTro.Common.Messages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnableRemindersForAndroidPage : cBasePage
    {
        INotificationConfigService _notificationConfigService { get; set; }
        bool _pagePopped { get; set; }

        bool _isInitialPrompt;

        public EnableRemindersForAndroidPage()
        {
            _notificationConfigService = App.CommonBootStrapper.Container.Resolve<INotificationConfigService>();
            RefreshInitialPromptFlag();
            InitializeComponent();
            RegisterMessages();
        }

        void RegisterMessages()
        {
            Messenger.Default.Register<ApplicationResumingMessage>(this, m =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // On return from system settings the page rechecks the device state, so it
                    // closes itself once reminders were allowed outside the app.
                    var deviceReminderStatusEnabled = await _notificationConfigService.IsSchedulingOfNotificationsEnabled(true);

                    if (deviceReminderStatusEnabled)
                        await PopPage(true);
                    else
                        RefreshInitialPromptFlag();
                });
            });
        }

        protected override void OnAppearing()
        {
            RefreshInitialPromptFlag();
            base.OnAppearing();
        }

        void RefreshInitialPromptFlag()
        {
            // Marshalled to the main thread because the result raises a bindable property change;
            // this is also called from the constructor before the components exist.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var wasInitialPromptDisplayed = await _notificationConfigService.WasInitialPromptForNotificationDisplayed();

                // True only while the initial prompt has not yet been displayed, so first-time and
                // later prompts can differ.
                IsInitialPrompt = !wasInitialPromptDisplayed;
            });
        }

        public bool IsInitialPrompt
        {
            get => _isInitialPrompt;

            set
            {
                if (value == _isInitialPrompt)
                    return;

                _isInitialPrompt = value;
                OnPropertyChanged(nameof(IsInitialPrompt));
            }
        }

        public Command EnableRemindersCommand => new Command(async () => await EnableReminders());

        async Task EnableReminders()
        {
            try
            {
                await _notificationConfigService.RequestNotificationPermission();
            }
            catch (Exception exception)
            {
                // Prefers the inner exception's message when present, since it is the one shown to
                // the user.
                var errorMessage = exception.InnerException != null ? exception.InnerException.Message : exception.Message;
                GlobalServices.NotificationService.DisplayMessage(FenraVel.Resx.Shared.Locale_Shared.Notification_Error_Reason + Environment.NewLine + errorMessage, FenraVel.Resx.Locale_Main.GenericErrorOccurred_NotificationCaption);
            }

            // Runs even after a failed request, so the page still closes if reminders are already
            // enabled.
            await CheckIfRemindersEnabled().ConfigureAwait(false);
        }

        async Task CheckIfRemindersEnabled()
        {
            var remindersAreEnabled = await _notificationConfigService.IsSchedulingOfNotificationsEnabled(true);

            if (remindersAreEnabled)
                await PopPage(true).ConfigureAwait(false);
            else
                RefreshInitialPromptFlag();
        }

        async Task PopPage(bool isRemindersEnabled)
        {
            // The guard makes popping happen once, even if resume, enable and skip all fire; later
            // calls do nothing and send no second outcome message.
            if (_pagePopped)
                return;

            _pagePopped = true;

            // Pop first so the outcome message below is sent after the modal is gone; the short
            // delay lets the pop animation finish before listeners react.
            await Navigation.PopModalAsync(true);
            await Task.Delay(250);
            Messenger.Default.Send(new EnableDeviceNotificationFinishedMessage(isRemindersEnabled));
            App.Locator.RefreshIsDeviceSchedulingOfExactNotificationsEnabledFlag();
        }

        public Command SkipCommand => new Command(async () =>
        {
            // Skip reports false as the outcome regardless of the device state.
            await PopPage(false);
            GlobalServices.Analytics.TrackEvent("EventReminders", "EnableRemindersSkipped", null);
        });

        /// <summary>
        /// Swaps in the update wording; call after construction, since it writes to a named label.
        /// </summary>
        public void CalledFromUpdate()
        {
            DescriptionLabel.Text = FenraVel.Resx.Notifications.Locale_EnableReminders_Android.Description_UpdateVersion;
        }
    }
}
