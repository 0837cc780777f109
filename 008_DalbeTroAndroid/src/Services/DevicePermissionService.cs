/*
 * Reports and requests notification permissions on Android. Display state comes from
 * NotificationManager on API 24+, and exact-alarm scheduling comes from AlarmManager on API 31+.
 * Background notifications are always reported as enabled. A display request either shows the
 * runtime POST_NOTIFICATIONS dialog, at most once because a settings flag records that it was
 * shown, or opens the system settings screen. Only display notifications have such a flag; the
 * other types have no key, so they always read as never prompted. The main activity comes from an
 * injected factory, called only when a dialog or intent must be launched.
 */
namespace DalbeTro.Android.Services
{
    using FenraVel.Common.PCL.Contracts.Services.Notification;
    using FenraVel.Contracts.Services.Stores.ApplicationSettings;
    using DalbeTro;
    using DalbeTro.Android;
    
    using System;
    using System.Threading.Tasks;

    using Xamarin.Essentials;

    using FenraVel.Common.PCL.Common;
    using IDevicePermissionService = FenraVel.Common.PCL.Contracts.Services.Notification.IDevicePermissionService;
    using Application = global::Android.App.Application;
    using NotificationManager = global::Android.App.NotificationManager;
    using AlarmManager = global::Android.App.AlarmManager;
    using Intent = global::Android.Content.Intent;
    using ActivityFlags = global::Android.Content.ActivityFlags;
    using Build = global::Android.OS.Build;
    using GalaSoft.MvvmLight.Messaging;

    public class DevicePermissionService : IDevicePermissionService
    {
        /// <summary>
        /// Invoked at each launch instead of being resolved once in the constructor.
        /// </summary>
        private readonly Func<MainActivity> _mainActivityFunc;
        /// <summary>
        /// Once this flag is saved as true, CanPromptInAppForPermission returns false for display
        /// notifications.
        /// </summary>
        private const string WasPromptedForDisplayNotificationKey = "WasPromptedForDisplayNotification";

        public DevicePermissionService(Func<MainActivity> mainActivityFunc)
        {
            this._mainActivityFunc = mainActivityFunc;
        }

        public bool IsInProcessNotificationAvailable => true;

        public async Task<bool> CanPromptInAppForPermission(PermissionTypeEnum permissionType)
        {
            switch (permissionType)
            {
                case PermissionTypeEnum.DisplayNotification:
                    // Below API 33 this returns false whatever the stored flag says, so
                    // RequestDisplayNotificationPermission opens the settings screen instead.
                    if ((int)Build.VERSION.SdkInt < 33)
                    {
                        return false; // only POST_NOTIFICATIONS need prompting
                    }

                    break;
                case PermissionTypeEnum.ScheduleNotification:
                case PermissionTypeEnum.BackgroundNotification:
                default:
                    break;
            }

            // For Schedule or Background the key is null, so the flag reads false and this returns
            // true.
            var wasPrompted = await GetWasPromptedForPermission(permissionType);
            return !wasPrompted;
        }

        public Task<bool> IsDisplayNotificationsEnabled()
        {
            // AreNotificationsEnabled is available from API 24; on older versions notifications
            // are reported as enabled.
            if ((int)Build.VERSION.SdkInt >= 24)
            {
                var notificationManager = (NotificationManager)Application.Context.GetSystemService(Application.NotificationService);
                return Task.FromResult(notificationManager.AreNotificationsEnabled());
            }
            else
            {
                return Task.FromResult(true); 
            }
        }

        public Task<bool> IsSchedulingOfNotificationsEnabled(bool exactTimeAllowed)
        {
            return Task.FromResult(CanScheduleExactAlarms(exactTimeAllowed));
        }

        public Task<bool> IsBackgroundNotificationsEnabled()
        {
            return Task.FromResult(true);
        }

        public async Task RequestDisplayNotificationPermission()
        {
            var displayEnabled = await IsDisplayNotificationsEnabled();
            if (!displayEnabled)
            {
                var canPromptInApp = await this.CanPromptInAppForPermission(PermissionTypeEnum.DisplayNotification);
                if (canPromptInApp)
                {
                    // The flag is saved before the dialog is shown, so a dismissed dialog still
                    // sends the next call to the settings screen.
                    await this.SetWasPromptedFoPermissionToTrue(PermissionTypeEnum.DisplayNotification);

                    var tcs = new TaskCompletionSource<bool>();

                    // Any OnRequestPermissionsResultMessage ends the wait without its content
                    // being inspected. Unregister(this) removes every registration of this
                    // instance, so the handler fires once.
                    Messenger.Default.Register<OnRequestPermissionsResultMessage>(this, m =>
                    {
                        Messenger.Default.Unregister(this);

                        tcs.SetResult(true);
                    });

                    // The handler is registered before the dialog is posted to the main thread, so
                    // an early result message is not missed.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        var mainActivity = this._mainActivityFunc();
                        mainActivity.RequestPermissions(new string[] { "android.permission.POST_NOTIFICATIONS" }, 0);
                    });

                    // The result is discarded; callers must call IsDisplayNotificationsEnabled
                    // again to learn whether permission was granted.
                    var _ = await tcs.Task;
                }
                else
                {
                    // Used when in-app prompting is not possible. NewTask lets the settings screen
                    // start as its own task.
                    var settingsIntent = new Intent("android.settings.APP_NOTIFICATION_SETTINGS");
                    settingsIntent.PutExtra("android.provider.extra.APP_PACKAGE", Application.Context.PackageName);
                    settingsIntent.SetFlags(ActivityFlags.NewTask);

                    var mainActivity = this._mainActivityFunc();
                    mainActivity.StartActivity(settingsIntent);
                }
            }
        }

        public Task RequestScheduleNotificationPermission()
        {
            var scheduleEnabled = CanScheduleExactAlarms(true);
            // The exact-alarm settings screen is only opened on API 31+; below that
            // CanScheduleExactAlarms(true) has already returned true.
            if (!scheduleEnabled && (int)Build.VERSION.SdkInt >= 31)
            {
                var settingsIntent = new Intent("android.settings.REQUEST_SCHEDULE_EXACT_ALARM");
                settingsIntent.PutExtra("android.provider.extra.APP_PACKAGE", Application.Context.PackageName);
                settingsIntent.SetFlags(ActivityFlags.NewTask);

                var mainActivity = this._mainActivityFunc();
                mainActivity.StartActivity(settingsIntent);
            }

            // Completes at once, without waiting for the user to return from settings.
            return Task.CompletedTask;
        }

        public Task RequestBackgroundNotificationPermission()
        {
            // Currently not possible to check if Background is enabled so not possible to prompt
            return Task.CompletedTask;
        }

        public bool AllowMarketingNotificationMessages()
        {
            return true;
        }

        /// <summary>
        /// When exact timing is not requested, or on API below 31, this returns true without
        /// consulting AlarmManager.
        /// </summary>
        private static bool CanScheduleExactAlarms(bool exactTimeAllowed)
        {
            if (!exactTimeAllowed)
            {
                return true;
            }

            if ((int)Build.VERSION.SdkInt < 31)
            {
                return true; // prior to API 31 SCHEDULE_EXACT_ALARM permission is granted by default
            }

            var alarmManager = (AlarmManager)Application.Context.GetSystemService(Application.AlarmService);
            return alarmManager.CanScheduleExactAlarms();
        }

        private async Task<bool> GetWasPromptedForPermission(PermissionTypeEnum permissionType)
        {
            var settingsKey = GetWasPromptedForPermissionTypeKey(permissionType);
            if (settingsKey == null)
            {
                return false;
            }

            // The store is resolved from the container and read on a thread-pool thread, keeping
            // the load off the caller's thread.
            var settingsResult = await Task.Run(() =>
            {
                var store = App.CommonBootStrapper.Container.Resolve<IApplicationSettingsStore>();
                return store.LoadSettings<bool>(settingsKey);
            });

            return settingsResult;
        }

        private Task SetWasPromptedFoPermissionToTrue(PermissionTypeEnum permissionType)
        {
            return Task.Run(() =>
            {
                var store = App.CommonBootStrapper.Container.Resolve<IApplicationSettingsStore>();
                var key = GetWasPromptedForPermissionTypeKey(permissionType);
                // With no key, as for Schedule and Background, nothing is saved.
                if (key == null)
                {
                    return;
                }

                store.SaveSettings(key, true);
            });
        }

        private static string GetWasPromptedForPermissionTypeKey(PermissionTypeEnum permissionType)
        {
            // Only DisplayNotification maps to a persisted flag; every other type gets null, which
            // callers treat as "never prompted".
            switch (permissionType)
            {
                case PermissionTypeEnum.DisplayNotification:
                    return WasPromptedForDisplayNotificationKey;
                case PermissionTypeEnum.ScheduleNotification:
                case PermissionTypeEnum.BackgroundNotification:
                default:
                    return null;
            }
        }
    }
}
