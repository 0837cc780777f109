/*
 * Schedules, shows and cancels the app's Android notifications, and creates their notification
 * channels and channel groups. Scheduled notifications are broadcast PendingIntents aimed at
 * DeviceNotificationReceiver and registered with AlarmManager. Each one is identified by a request
 * code. That code lives in an in-memory key-to-code map and is also saved through the
 * scheduled-notification store, so Init can rebuild the map and, after a reboot, register the
 * alarms again. In-progress activity notifications go straight to the status bar and carry their
 * key in the notification extras, so later lookups, replacements and cancellations can find them
 * by key or key prefix. Init should run before any scheduling, so stored request codes are known
 * and not handed out again.
 */
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using FenraVel.Resx.Notifications;
using DalbeTro.Android.Services.Android;
using Android.Service.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using FenraVel.Common.Services;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Models.DeviceNotification;
using FenraVel.Contracts.Services.Dispatcher;
using DalbeTro.Android.Extensions;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Contracts.Services.Notification;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.DeviceNotification;
using FenraVel.Models.Setting;
using Application = Android.App.Application;
using DalbeTro.Android.Models;

namespace DalbeTro.Android.Services
{
    public class DeviceNotificationService : IDeviceNotificationService
    {
        /// <summary>
        /// True from API 26 (Android O), where NotificationChannel exists. It is computed once when
        /// the type is initialized and gates the channel calls and the choice of builder
        /// constructor.
        /// </summary>
        private static readonly bool IsNotificationChannelsAvailable = Build.VERSION.SdkInt >= BuildVersionCodes.O;

        /// <summary>
        /// Id of the single generic reminders channel. It is only read in
        /// GenerateEventReminderNotificationChannelForMigration, which copies that channel's
        /// settings onto a per-event channel.
        /// </summary>
        public const string GenericRemindersNotificationChannelId = "RemindersNotificationChannelId";
        /// <summary>
        /// A prefix rather than a full id: GetNotificationChannelIdForEvent appends five characters
        /// of the event id, giving one channel per event reminder.
        /// </summary>
        public const string ReminderNotificationChannelId = "ReminderNotificationChannelId-";
        public const string ActivitiesInProgressNotificationChannelId = "ActivitiesInProgressNotificationChannelId";
        public const string PumpingStopReminderNotificationChannelId = "PumpingStopReminderNotificationChannelId";
        public const string GeneralNotificationChannelId = "GeneralNotificationChannelId";
        
        /// <summary>
        /// Extra keys shared by the alarm intent, the activity intent and the notification extras.
        /// NotificationKey is what GetStatusBarNotifications filters on, so a notification posted
        /// without it cannot be found or cancelled by key.
        /// </summary>
        public const string CaptionKey = "CaptionKey";
        public const string MessageKey = "MessageKey";
        public const string NotificationExtraDataKey = "NotificationExtraData";
        public const string RequestCodeKey = "RequestCodeKey";
        public const string NotificationKey = "NotificationKey";
        public const string IsInsistentKey = "IsInsistent";
        public const string CustomNotificationChannelIdKey = "NotificationChannelId";

        private readonly Context _context;
        private readonly IDispatcherService _dispatcherService;
        private readonly IEntityStore<ScheduledNotification> _scheduledNotificationStore;
        private readonly ISerializer _serializer;
        private readonly IAppDependencyHelper _helper;
        /// <summary>
        /// Maps a notification key to the PendingIntent request code of its alarm. A key keeps its
        /// code until it is cancelled, so rescheduling the same key targets the same PendingIntent
        /// instead of adding a second alarm.
        /// </summary>
        private readonly Dictionary<string, int> _keyRequestCodes;
        /// <summary>
        /// Next code to hand out. It starts at 100 and only grows, so 0 is never a real code;
        /// GetRequestCodeFromKey uses 0 as its "not found" value.
        /// </summary>
        private int _nextRequestCode = 100;
        /// <summary>
        /// Taken by every method that writes _keyRequestCodes or _nextRequestCode.
        /// </summary>
        private readonly object _updatingRequestCodeLock = new object();

        public DeviceNotificationService(Context context,
                                         IDispatcherService dispatcherService,
                                         IEntityStore<ScheduledNotification> scheduledNotificationStore,
                                         ISerializer serializer,
                                         IAppDependencyHelper helper
        )
        {
            _context = context;
            _dispatcherService = dispatcherService;
            _scheduledNotificationStore = scheduledNotificationStore;
            _serializer = serializer;
            _helper = helper;

            _keyRequestCodes = new Dictionary<string, int>();
        }

        /// <summary>
        /// Rebuilds in-memory state from the store. It loads every persisted scheduled
        /// notification, drops the expired ones and restores the key-to-code mapping of the rest.
        /// When called at boot, it registers each alarm again, because AlarmManager alarms do not
        /// survive a restart.
        /// </summary>
        public async Task Init(bool isDeviceBooting)
        {
            CreateDefaultNotificationChannels();

            // Reset any persisted scheduled notifications
            var scheduledNotifications = (await _scheduledNotificationStore.LoadAllAsync().ConfigureAwait(false)).ToEnumerable();
            foreach (var scheduledNotification in scheduledNotifications)
            {
                // Outside boot, a RunAt in the past means the alarm already fired, so only the
                // stored record is removed. At boot, past entries are kept and rescheduled as
                // well; AlarmManager fires an alarm whose time has already passed straight away.
                if (!isDeviceBooting && scheduledNotification.RunAt < DateTime.Now)
                {
                    // This scheduled notification has expired, the alarm manager will have already removed it so we should still remove it from the app state store
                    await DeleteScheduledNotificationFromStateStore(scheduledNotification.Key).ConfigureAwait(false);
                    continue;
                }

                lock (_updatingRequestCodeLock)
                {
                    // The code must be registered before the boot reschedule.
                    // InternalScheduleNotificationAsync then gets this stored code back from
                    // GenerateRequestCodeForScheduledAlarm, and it is called with saveState false
                    // because the record is already in the store.
                    _keyRequestCodes[scheduledNotification.Key] = scheduledNotification.RequestCode;
                    // Example: if stored codes are 100 and 105 and the counter is at 100, it ends
                    // at 106, so new alarms never reuse a code that is still in use.
                    _nextRequestCode = Math.Max(_nextRequestCode, scheduledNotification.RequestCode + 1);
                }

                // If the device has restarted, then we need to reinitialise all the alarm managers as they will have been cleared from device storage. This will be set to False for every other reset as the alarms
                // will still exist
                if (isDeviceBooting)
                {
                    // Device restart could pass pending intents that should be alerted after e.g. when Sync completes and we should push a notification, so we need to
                    // schedule those on the device alarm manager again
                    await InternalScheduleNotificationAsync(scheduledNotification.RunAt, scheduledNotification.Caption, scheduledNotification.Message, scheduledNotification.Data, false);
                }
            }
        }

        /// <summary>
        /// Runs on the dispatcher. Only InProcessActivity data produces a notification; every other
        /// type completes without showing anything.
        /// </summary>
        public Task GenerateNotificationAsync(DateTime occurredAt, string caption, string message, IDeviceNotificationData data, bool isOngoing, bool showTimeStamp, bool isRunningTimer)
        {
            return _dispatcherService.BeginInvoke(() =>
            {
                if (data.NotificationType == DeviceNotificationTypeEnum.InProcessActivity)
                {
                    string extraData = _serializer.Serialize(data);

                    // Reuses the id of an active notification with the same key, so Notify
                    // replaces it in place instead of stacking a duplicate. If there is none, a
                    // fresh id comes from DeviceNotificationReceiver.
                    int notificationId = GenerateStatusBarNotificationId(data.Key);

                    // Tapping the notification opens MainActivity with the key, caption, message
                    // and serialized data as extras.
                    Intent resultIntent = new Intent(_context, typeof(MainActivity));
                    resultIntent.PutExtra(NotificationKey, data.Key);
                    resultIntent.PutExtra(CaptionKey, caption);
                    resultIntent.PutExtra(MessageKey, message);
                    resultIntent.PutExtra(NotificationExtraDataKey, extraData);

                    // Immutable is added from API 23. UpdateCurrent makes an existing
                    // PendingIntent with the same request code take the new extras. The
                    // notification id serves as the request code, so each notification has its own
                    // PendingIntent.
                    var pendingIntentFlags = Build.VERSION.SdkInt >= BuildVersionCodes.M
                        ? PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable
                        : PendingIntentFlags.UpdateCurrent;

                    var pendingIntent = PendingIntent.GetActivity(_context, notificationId, resultIntent, pendingIntentFlags);

                    using var notificationManager = NotificationManagerCompat.From(_context);
                    var bigStyle = new NotificationCompat.BigTextStyle();
                    bigStyle.BigText(message);
                    // Below API 26 there are no channels, so the channel-less constructor is used.
                    // Otherwise the notification goes on the low-importance in-progress channel
                    // created in Init.
                    var builder = IsNotificationChannelsAvailable
                        ? new NotificationCompat.Builder(_context, ActivitiesInProgressNotificationChannelId)
                        : new NotificationCompat.Builder(_context);

                    // SetWhen with occurredAt, together with SetUsesChronometer, shows a timer
                    // counting up from occurredAt when isRunningTimer is set. SetExtras copies the
                    // intent extras, NotificationKey included, onto the notification, which is how
                    // GetStatusBarNotifications finds it later.
                    NotificationCompat.Builder notificationBuilder = builder
                        .SetContentIntent(pendingIntent)
                        .SetSmallIcon(Resource.Drawable.ic_iconposter)
                        .SetContentTitle(caption)
                        .SetStyle(bigStyle)
                        .SetPriority((int) NotificationPriority.Low)
                        .SetVisibility((int) NotificationVisibility.Public)
                        .SetWhen(occurredAt.ToAndroidTimestamp())
                        .SetUsesChronometer(isRunningTimer)
                        .SetShowWhen(showTimeStamp)
                        .SetExtras(resultIntent.Extras);
                        
                    // A null or whitespace message leaves the collapsed text unset; the big text
                    // style still holds whatever message was passed.
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        notificationBuilder = notificationBuilder
                            .SetContentText(message);
                    }

                    // An ongoing notification cannot be swiped away by the user. Here it is only
                    // applied from API 23.
                    if (isOngoing && Build.VERSION.SdkInt >= BuildVersionCodes.M)
                    {
                        notificationBuilder = notificationBuilder
                            .SetOngoing(true);
                    }

                    var notificationMessage = notificationBuilder
                        .Build();


                    notificationManager.Notify(notificationId, notificationMessage);
                }
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// The public path always persists the schedule, so Init can restore it later.
        /// </summary>
        public Task ScheduleNotificationAsync(DateTime runAt, string caption, string message, IDeviceNotificationData data)
        {
            return InternalScheduleNotificationAsync(runAt, caption, message, data, true);
        }

        /// <summary>
        /// Builds the broadcast intent for DeviceNotificationReceiver, picks its channel and
        /// registers the alarm. It saves the record only when saveState is set, which is false only
        /// for the boot reschedule in Init.
        /// </summary>
        private async Task InternalScheduleNotificationAsync(DateTime runAt, string caption, string message, IDeviceNotificationData data, bool saveState)
        {
            string extraData = _serializer.Serialize(data);
            // The same key gives the same code. With UpdateCurrent, scheduling a key again updates
            // the existing PendingIntent, and AlarmManager replaces the earlier alarm set for it.
            int requestCode = GenerateRequestCodeForScheduledAlarm(data.Key);

            Intent alarmIntent = new Intent(_context, typeof(DeviceNotificationReceiver));
            alarmIntent.PutExtra(NotificationKey, data.Key);
            alarmIntent.PutExtra(CaptionKey, caption);
            alarmIntent.PutExtra(MessageKey, message);
            alarmIntent.PutExtra(IsInsistentKey, data.IsInsistent);
            alarmIntent.PutExtra(NotificationExtraDataKey, extraData);
            alarmIntent.PutExtra(RequestCodeKey, requestCode);

            // The channel id travels in the intent as an extra. Below API 26 no channel extra is
            // added at all.
            if (IsNotificationChannelsAvailable)
            {
                if (data.NotificationType == DeviceNotificationTypeEnum.EventReminder)
                {
                    // ExtendedData of an EventReminder must deserialize as
                    // EventReminderNotificationData. Its menu item and ids choose, and create, the
                    // per-event channel inside a group for the child, family or user.
                    var extendedDataItems = _serializer.Deserialize<EventReminderNotificationData>(data.ExtendedData);
                    var notificationChannelId = GetNotificationChannelForEventReminder(extendedDataItems.MenuItem, extendedDataItems.EventId, extendedDataItems.FamilyId, extendedDataItems.ChildId);
                    alarmIntent.PutExtra(CustomNotificationChannelIdKey, notificationChannelId);
                }
                else if (data.NotificationType == DeviceNotificationTypeEnum.PumpingStopTimer)
                {
                    // This channel is created each time a pumping stop timer is scheduled. All
                    // other types use the general channel created in Init.
                    CreateNotificationChannel(PumpingStopReminderNotificationChannelId, Locale_PlatformSettings.Android_PumpingStopReminders_NotificationChannel_Name, NotificationImportance.High, null);
                    alarmIntent.PutExtra(CustomNotificationChannelIdKey, PumpingStopReminderNotificationChannelId);
                }
                else
                {
                    alarmIntent.PutExtra(CustomNotificationChannelIdKey, GeneralNotificationChannelId);
                }
            }

            var pendingIntentFlags = Build.VERSION.SdkInt >= BuildVersionCodes.M
                ? PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable
                : PendingIntentFlags.UpdateCurrent;
            // The request code is what CancelNotificationAsync later uses to find this
            // PendingIntent again.
            var alarmPendingIntent = PendingIntent.GetBroadcast(_context, requestCode, alarmIntent, pendingIntentFlags);

            var alarmManager = (AlarmManager)_context.GetSystemService(Context.AlarmService);
            // RtcWakeup takes wall-clock milliseconds since the Unix epoch in UTC.
            var runTimeMilli = ConvertDateTimeToUTCMilli(runAt);

            // get permission for exact alarm manager, granted by default for SDK level below 31

            var canErtainExactAlarm = true;
            // From API 31, exact alarms need a user-grantable permission. Without it, the code
            // falls back to the inexact Set branch below.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
            {
                canErtainExactAlarm = alarmManager.CanScheduleExactAlarms();
            }
            // Branches: no exact-alarm permission or below API 19 uses Set; API 19 to 22 uses
            // SetExact; API 23 and above uses SetExactAndAllowWhileIdle.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Kitkat || !canErtainExactAlarm)
            {
                // The Set(AlarmType, Long, PendingIntent) method allows us to specify when (in UTC milliseconds) 
                // and what type of alarm to trigger. The alarm will persist even if the app has been closed.
                // The alarm will stop when the device powers off and will not restart (even with the same 
                // runTime) until the user reopens the app and triggers the same code again. We will manually 
                // reschedule this alarm when the app is re-opened.
                alarmManager.Set(AlarmType.RtcWakeup, runTimeMilli, alarmPendingIntent);
            }
            else if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                // From API 19, Set may be delayed and batched, so SetExact is needed for an
                // on-time alarm.
                alarmManager.SetExact(AlarmType.RtcWakeup, runTimeMilli, alarmPendingIntent);
            }
            else
            {
                // SetExact will run the pending intent at exactly the requested time.
                // However, the device will not trigger the pending intent until you remove the device from doze mode (by plugging it into power, etc...)
                // Therefore we will run SetExactAndAllowWhileIdle() to make sure we run the notification pending intent at exactly the right time.
                alarmManager.SetExactAndAllowWhileIdle(AlarmType.RtcWakeup, runTimeMilli, alarmPendingIntent);
            }

            if (saveState)
            {
                await SaveScheduledNotificationToStateStore(runAt, caption, message, data, requestCode).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Cancels the alarm, the delivered notification, the in-memory code and the stored record,
        /// in that order. The code has to be read before RemoveRequestCode drops it.
        /// </summary>
        public async Task CancelNotificationAsync(string key)
        {
            var requestCode = GetRequestCodeFromKey(key);
            // 0 means no code is known for this key, since real codes start at 100. Then only the
            // delivered notification and the stored record are cleaned up.
            if (requestCode != 0)
            {
                // cancel scheduled notifications
                Intent alarmIntent = new Intent(_context, typeof(DeviceNotificationReceiver));
                
                // NoCreate makes GetBroadcast return null when no matching PendingIntent is
                // registered, instead of creating one.
                var pendingIntentFlags = Build.VERSION.SdkInt >= BuildVersionCodes.M
                    ? PendingIntentFlags.NoCreate | PendingIntentFlags.Immutable
                    : PendingIntentFlags.NoCreate;

                var alarmPendingIntent = PendingIntent.GetBroadcast(_context, requestCode, alarmIntent, pendingIntentFlags);
                if (alarmPendingIntent != null)
                {
                    var alarmManager = (AlarmManager)_context.GetSystemService(Context.AlarmService);
                    alarmManager.Cancel(alarmPendingIntent);
                }
            }

            RemoveDeliveredNotifications(key);
            RemoveRequestCode(key);
            await DeleteScheduledNotificationFromStateStore(key).ConfigureAwait(false);
        }

        /// <summary>
        /// Two passes. The first covers active status bar notifications whose key starts with the
        /// prefix, including in-progress ones that have no request code. The second covers keys
        /// still in the code map. Keys handled in the first pass are removed from the map, so the
        /// second pass only sees the remaining scheduled ones.
        /// </summary>
        public async Task CancelNotificationsByPrefixAsync(string prefix)
        {
            var activeStatusBarNotification = GetStatusBarNotificationsByPrefix(prefix);
            foreach (var notification in activeStatusBarNotification)
            {
                await CancelNotificationAsync(notification.Notification.Extras.GetString(NotificationKey)).ConfigureAwait(false);
            }

            // A copied list is needed because CancelNotificationAsync removes entries from the
            // dictionary while this loop runs.
            var keyCollection = GetRequestCodeKeysForPrefix(prefix);
            foreach (var key in keyCollection)
            {
                await CancelNotificationAsync(key);
            }
        }

        /// <summary>
        /// GetActiveNotifications exists only from API 23, so below that delivered notifications
        /// are left in place. Exceptions are reported to analytics and swallowed, so the cancel
        /// continues with its other steps.
        /// </summary>
        private void RemoveDeliveredNotifications(string key)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                return;
            }

            try
            {
                // Every active notification whose key equals this one exactly is cancelled by its
                // id.
                var notifications = GetStatusBarNotifications(idKey => idKey == key);

                var notificationManager = _context.GetSystemService(Context.NotificationService) as NotificationManager;
                foreach (var notification in notifications)
                {
                    notificationManager.Cancel(notification.Id);
                }
            }
            catch (Exception e)
            {
                GlobalServices.Analytics.TrackError(e, "method", "RemoveDeliveredNotifications", true);
            }
        }

        /// <summary>
        /// Nothing to update on this platform; it returns an already completed task.
        /// </summary>
        public Task RefreshBadgeIcon()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// True only on API 26 and above when not running the demo version.
        /// </summary>
        public bool HasDetailedDeviceNotificationSettings()
        {
            if (GlobalSettings.IsDemoVersion)
            {
                return false;
            }

            return IsNotificationChannelsAvailable;
        }

        /// <summary>
        /// Creates the event's channel and group if needed, then opens that channel's system
        /// settings page.
        /// </summary>
        public void NavigateToNotificationSettingsForEventReminder(ValidMenuItems menuItem, Guid eventId, Guid familyId, Guid childId)
        {
            var notificationChannelId = GetNotificationChannelForEventReminder(menuItem, eventId, familyId, childId);
            NavigateToNotificationSettings(notificationChannelId);
        }

        /// <summary>
        /// Opens the system page for one channel of this package. NewTask is set because _context
        /// is not required to be an activity.
        /// </summary>
        private void NavigateToNotificationSettings(string channelId)
        {
            if (!IsNotificationChannelsAvailable)
            {
                return;
            }

            Intent intent = new Intent();
            intent.SetAction(global::Android.Provider.Settings.ActionChannelNotificationSettings);
            intent.PutExtra(global::Android.Provider.Settings.ExtraAppPackage, global::Android.App.Application.Context.PackageName);
            intent.PutExtra(global::Android.Provider.Settings.ExtraChannelId, channelId);
            intent.SetFlags(ActivityFlags.NewTask);
            _context.StartActivity(intent);
        }

        /// <summary>
        /// Example: if a notification with key "k" is already shown with id 7, the result is 7 and
        /// the new content replaces it; otherwise the next id from the receiver is used.
        /// </summary>
        private int GenerateStatusBarNotificationId(string key)
        {
            var statusBarNotification = GetStatusBarNotification(key);

            if (statusBarNotification != null)
            {
                return statusBarNotification.Id;
            }

            return DeviceNotificationReceiver.GetNextNotificationId();
        }

        private StatusBarNotification GetStatusBarNotification(string key)
        {
            return GetStatusBarNotifications(k => k == key).FirstOrDefault();
        }

        private List<StatusBarNotification> GetStatusBarNotificationsByPrefix(string keyPrefix)
        {
            return GetStatusBarNotifications(k => k.StartsWith(keyPrefix));
        }

        /// <summary>
        /// Returns an empty list below API 23. Only notifications with a NotificationKey extra are
        /// tested against idKeyFunc; the others are never matched.
        /// </summary>
        private List<StatusBarNotification> GetStatusBarNotifications(Func<string, bool> idKeyFunc)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                return new List<StatusBarNotification>();
            }

            return ((NotificationManager)_context.GetSystemService(Context.NotificationService)).GetActiveNotifications().Where(n => n.Notification != null && n.Notification.Extras.ContainsKey(NotificationKey) && idKeyFunc(n.Notification.Extras.GetString(NotificationKey))).ToList();
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException when data is not a DeviceNotificationData.
        /// </summary>
        private Task SaveScheduledNotificationToStateStore(DateTime runAt, string caption, string message, IDeviceNotificationData data, int requestCode)
        {
            var newScheduledNotification = new ScheduledNotification()
            {
                RunAt = runAt,
                Caption = caption,
                Message = message,
                Key = data.Key,
                Data = (DeviceNotificationData) data,
                RequestCode = requestCode
            };

            return _scheduledNotificationStore.SaveAsync(newScheduledNotification, true);
        }

        private Task DeleteScheduledNotificationFromStateStore(string key)
        {
            // Removes every stored record with this key.
            return _scheduledNotificationStore.DeleteAsync(e => e.Key == key);
        }

        /// <summary>
        /// subtractForEpoch is the span from 0001-01-01 to 1970-01-01. Subtracting it from the UTC
        /// time leaves ticks since the Unix epoch. Example: 1970-01-01 00:00:01 UTC becomes
        /// 10,000,000 ticks, which is 1000 ms. A DateTime of Unspecified kind is treated as local
        /// by ToUniversalTime.
        /// </summary>
        private long ConvertDateTimeToUTCMilli(DateTime normalDateTime)
        {
            var subtractForEpoch = new DateTime(1970, 1, 1) - DateTime.MinValue;

            var dateTime = normalDateTime.ToUniversalTime();
            dateTime = dateTime.AddSeconds(-subtractForEpoch.TotalSeconds);
            return dateTime.Ticks / TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// Example from an empty map with the counter at 100: "a" gets 100, "b" gets 101, and "a"
        /// asked again still gets 100.
        /// </summary>
        private int GenerateRequestCodeForScheduledAlarm(string key)
        {
            lock (_updatingRequestCodeLock)
            {
                if (_keyRequestCodes.ContainsKey(key))
                {
                    return _keyRequestCodes[key];
                }

                var requestCode = _nextRequestCode;
                _nextRequestCode++;
                _keyRequestCodes.Add(key, requestCode);
                return requestCode;
            }
        }

        /// <summary>
        /// Returns 0 when the key has no code; callers treat 0 as "nothing scheduled".
        /// </summary>
        private int GetRequestCodeFromKey(string key)
        {
            if (_keyRequestCodes.ContainsKey(key))
            {
                return _keyRequestCodes[key];
            }

            return 0;
        }

        private List<string> GetRequestCodeKeysForPrefix(string prefix)
        {
            // Keys are matched with StartsWith, so an empty prefix returns every key.
            return _keyRequestCodes.Where(i => i.Key.StartsWith(prefix)).Select(i => i.Key).ToList();
        }

        private void RemoveRequestCode(string key)
        {
            lock (_updatingRequestCodeLock)
            {
                if (_keyRequestCodes.ContainsKey(key))
                {
                    _keyRequestCodes.Remove(key);
                }
            }
        }

        /// <summary>
        /// Called from Init. Creating a channel that already exists does not reset the user's
        /// settings for it, so running this on every Init keeps those settings.
        /// </summary>
        private void CreateDefaultNotificationChannels()
        {
            if (!IsNotificationChannelsAvailable)
            {
                return;
            }

            NotificationManager notificationManager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
            CreateNotificationChannel(GeneralNotificationChannelId, Locale_PlatformSettings.Android_General_NotificationChannel_Name, NotificationImportance.High, notificationManager);
            CreateNotificationChannel(ActivitiesInProgressNotificationChannelId, Locale_PlatformSettings.Android_ActivitiesInProgress_NotificationChannel_Name, NotificationImportance.Low, notificationManager);
        }

        /// <summary>
        /// When notificationManager is null, the system service is looked up here.
        /// </summary>
        private void CreateNotificationChannel(string id, string name, NotificationImportance importance, NotificationManager notificationManager)
        {
            if (!IsNotificationChannelsAvailable)
            {
                return;
            }

            if (notificationManager == null)
            {
                notificationManager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
            }

            var channel = new NotificationChannel(id, name, importance);
            notificationManager.CreateNotificationChannel(channel);
        }

        /// <summary>
        /// Returns an empty string below API 26. Otherwise the group and channel are created on
        /// every call and the channel id is returned.
        /// </summary>
        private string GetNotificationChannelForEventReminder(ValidMenuItems menuItem, Guid eventId, Guid familyId, Guid childId)
        {
            if (!IsNotificationChannelsAvailable)
            {
                return string.Empty;
            }

            var notificationManager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
            var newChannel = GenerateNotificationChannelForEventReminder(menuItem, eventId, familyId, childId, notificationManager);
            
            notificationManager.CreateNotificationChannel(newChannel);
            return newChannel.Id;
        }

        /// <summary>
        /// One group per owner, and one high-importance channel per event named after the menu
        /// item's display name.
        /// </summary>
        private NotificationChannel GenerateNotificationChannelForEventReminder(ValidMenuItems menuItem, Guid eventId, Guid familyId, Guid childId, NotificationManager notificationManager)
        {
            var notificationChannelGroupId = GetNotificationChannelGroupForEventReminder(menuItem, familyId, childId, notificationManager);
            
            var channelId = GetNotificationChannelIdForEvent(eventId);
            var displayName = _helper.GetMenuItemForValidMenuItem(menuItem).DisplayName;
            return new NotificationChannel(channelId, displayName, NotificationImportance.High) { Group = notificationChannelGroupId };
        }

        /// <summary>
        /// If the old generic reminders channel does not exist, a default per-event channel is
        /// created. Otherwise its light colour, importance, sound and badge setting are copied onto
        /// the new one. The copied settings take effect when the channel is newly created; for an
        /// existing channel, Android keeps the user's settings.
        /// </summary>
        public void GenerateEventReminderNotificationChannelForMigration(ValidMenuItems menuItem, Guid eventId, Guid familyId, Guid childId)
        {
            var notificationManager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
            var genericNotificationChannel = notificationManager.GetNotificationChannel(GenericRemindersNotificationChannelId);
            
            if (genericNotificationChannel == null)
            {
                GetNotificationChannelForEventReminder(menuItem, eventId, familyId, childId);
                return;
            }

            var newNotificationChannel = GenerateNotificationChannelForEventReminder(menuItem, eventId, familyId, childId, notificationManager);
            newNotificationChannel.LightColor = genericNotificationChannel.LightColor;
            newNotificationChannel.Importance = genericNotificationChannel.Importance;
            newNotificationChannel.SetSound(genericNotificationChannel.Sound, genericNotificationChannel.AudioAttributes);
            newNotificationChannel.SetShowBadge(genericNotificationChannel.CanShowBadge());

            notificationManager.CreateNotificationChannel(newNotificationChannel);
        }

        /// <summary>
        /// Deletes the per-event channel, using the same five-character id derivation as when it
        /// was created.
        /// </summary>
        public void EventReminderDeleted(Guid eventId)
        {
            if (!IsNotificationChannelsAvailable)
            {
                return;
            }
            var channelId = GetNotificationChannelIdForEvent(eventId);

            var notificationManager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
            notificationManager.DeleteNotificationChannel(channelId);
        }

        /// <summary>
        /// Returns without showing anything when there is no context. The toast is made and shown
        /// on the main thread.
        /// </summary>
        public void DisplayToast(string message)
        {
            if (_context == null)
            {
                return;
            }

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                var toast = global::Android.Widget.Toast.MakeText(_context, message, global::Android.Widget.ToastLength.Short);
                toast?.Show();
            });
        }

        /// <summary>
        /// The id depends only on the first five characters of the event id's text. For example, an
        /// id whose text starts with 1a2b3 gives ReminderNotificationChannelId-1a2b3.
        /// </summary>
        private static string GetNotificationChannelIdForEvent(Guid eventId)
        {
            // Always prefix the notification channel id with the notification id otherwise there might be collisions of event id's with the generic NotificationChannelId
            return ReminderNotificationChannelId + eventId.ToString().Substring(0, 5);
        }

        /// <summary>
        /// The owner is chosen by the menu item's activity type: the child for Child, the family
        /// for Family, and the current user otherwise. The group id is "EventReminderGroup-" plus
        /// the first five characters of that owner's id. A family name goes through two format
        /// strings: first the family-name format, then the group-name format.
        /// </summary>
        private string GetNotificationChannelGroupForEventReminder(ValidMenuItems menuItem, Guid familyId, Guid childId, NotificationManager notificationManager)
        {
            string notificationChannelGroupId;
            string groupName;

            var activityType = _helper.GetActivityTypeForMenuItem(menuItem);
            if (activityType == ActivityType.Child)
            {
                notificationChannelGroupId = "EventReminderGroup-" + childId.ToString().Substring(0, 5);
                groupName = _helper.GetChildNameFromId(childId);;
            }
            else if (activityType == ActivityType.Family)
            {
                notificationChannelGroupId = "EventReminderGroup-" + familyId.ToString().Substring(0, 5);
                groupName = string.Format(Locale_PlatformSettings.Android_Reminders_NotificationChannelGroup_FamilyNameFormat, _helper.GetFamilyNameFromId(familyId));
            }
            else 
            {
                var user = _helper.GetUser();
                notificationChannelGroupId = "EventReminderGroup-" + user.UserId.ToString().Substring(0, 5);
                groupName = user.Name;
            }

            groupName = string.Format(Locale_PlatformSettings.Android_Reminders_NotificationChannelGroup_Name, groupName);
            return CreateNotificationChannelGroup(notificationChannelGroupId, groupName, notificationManager);
        }

        /// <summary>
        /// Returns the group id so the caller can set it as the channel's Group.
        /// </summary>
        private string CreateNotificationChannelGroup(string groupId, string groupName, NotificationManager notificationManager)
        {
            if (notificationManager == null)
            {
                notificationManager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
            }

            notificationManager.CreateNotificationChannelGroup(new NotificationChannelGroup(groupId, groupName));
            return groupId;
        }
    }
}
