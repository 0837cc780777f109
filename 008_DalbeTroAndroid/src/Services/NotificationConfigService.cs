/*
 * Answers notification setup questions for Android and starts push registration. Most permission
 * checks return fixed values. Only exact-alarm scheduling is queried from AlarmManager, and only
 * on Android 12 or later. RegisterPushNotificationServices runs in the background: it fetches the
 * Firebase token, waits until the global device and sync services exist and the network is up, and
 * then registers the token with the sync engine.
 */
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net.Wifi;
using Android.OS;
using AndroidX.Core.App;
using Firebase.Messaging;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.PCL.Models.Setting;
using FenraVel.Common.Services;
using System;
using System.Collections.Generic;

namespace DalbeTro.Android.Services
{
    public class NotificationConfigService : INotificationConfigService
    {
        /// <summary>
        /// The activity is resolved through this delegate on each use rather than stored.
        /// </summary>
        private readonly Func<MainActivity> _mainActivityFunc;

        public NotificationConfigService(Func<MainActivity> mainActivityFunc)
        {
            _mainActivityFunc = mainActivityFunc;
        }

        /// <summary>
        /// Fixed answers: the initial prompt is reported as never shown, and notifications are
        /// reported as always enabled.
        /// </summary>
        public Task<bool> WasInitialPromptForNotificationDisplayed()
        {
            return Task.FromResult(false);
        }

        public Task<bool> IsNotificationsEnabled()
        {
            return Task.FromResult(true);
        }

        public Task<bool> IsSchedulingOfNotificationsEnabled(bool exactTimeAllowed)
        {
            // When exact times are not required, or below Android 12, the answer is true without
            // asking the system.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S && exactTimeAllowed)
            {
                var alarmManager = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);
                return Task.FromResult(alarmManager.CanScheduleExactAlarms());
            }
            else
                // There is no way to determine if scheduling of alarms is enabled below android 12.
                return Task.FromResult(true);

        }

        public Task RequestNotificationPermission()
        {
            // new android 12 permissions to allow for scheduling of exact alarms from within the app
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
            {
                global::Android.Net.Uri packageUri = global::Android.Net.Uri.Parse("package:" + Application.Context.ApplicationInfo.PackageName);
                var intent = new Intent("android.settings.REQUEST_SCHEDULE_EXACT_ALARM", packageUri);
                // Opens the system screen for this package. The returned task completes at once
                // with true and does not wait for the user's choice.
                _mainActivityFunc().StartActivity(intent);
            }
            return Task.FromResult(true);
        }

        public void RegisterPushNotificationServices()
        {
            Task.Run(async () =>
            {
                // A null token ends the background work without registering anything.
                Java.Lang.Object refreshedToken = await FirebaseMessaging.Instance.GetToken().ToAwaitableTask();
                if (refreshedToken == null)
                    return;

                // Polls every 10 seconds with no upper bound, so the task stays alive until all
                // three conditions hold.
                while (GlobalServices.DeviceInfoService == null || GlobalServices.SyncEngine == null ||
                       !GlobalServices.DeviceInfoService.IsNetworkAvailable)
                {
                    await Task.Delay(10000).ConfigureAwait(false);
                }

                // A single named template whose JSON body carries $(MessageType) and
                // $(DataMessage) placeholders and asks for high priority on Android and web push.
                var messageTemplates = new Dictionary<string, MessageTemplate>
                {
                    {
                        "DataMessageTemplate", new MessageTemplate
                        {
                            Body = "{\"data\":{\"MessageType\":\"$(MessageType)\",\"DataMessage\":\"$(DataMessage)\"},\"android\":{\"priority\":\"high\"},\"webpush\":{\"headers\":{\"Urgency\":\"high\"}},\"priority\":\"high\"}"
                        }
                    }
                };

                // Only the registration call is inside the try. A failure there is reported to
                // analytics and not rethrown, and the method returns void without keeping the
                // task.
                try
                {
                    await GlobalServices.SyncEngine.RegisterForPushNotifications("fcm",
                            refreshedToken.ToString(), messageTemplates)
                        .ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    GlobalServices.Analytics.TrackError(e, "method", "OnTokenRefresh", true);
                }
            }).ConfigureAwait(false);
        }

        public void UnRegisterPushNotificationServices()
        {
        }

        public bool AllowMarketingNotificationMessages()
        {
            return true;
        }
    }
}
