// Stand-in for Android.App and Android.Service.Notification of Mono.Android: the application and its
// activities (lifecycle driven by the host), services, alarms the host can deliver when due, notifications
// and channels kept as posted, pending intents, and dialogs the host can answer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Service.Notification;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public class Application : ContextWrapper
    {
        static readonly Lazy<Application> Instance = new Lazy<Application>(() =>
        {
            HostDevice.UseFilesAsProcessHome();
            return new Application();
        });
        readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        /// <summary>The one application context of the process.</summary>
        public static Context Context => Instance.Value;
        internal static Application Current => Instance.Value;

        public override Context ApplicationContext => this;

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks) _callbacks.Add(callback);
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] callbacks;
            lock (_callbacks) callbacks = _callbacks.ToArray();
            foreach (var callback in callbacks) call(callback);
        }

        public interface IActivityLifecycleCallbacks : Android.Runtime.IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    /// <summary>
    /// An activity. The host drives its lifecycle with PerformCreate, PerformStart, PerformResume,
    /// PerformPause, PerformStop and PerformDestroy; each runs on the main thread and tells the
    /// application's lifecycle callbacks, as the system does.
    /// </summary>
    public class Activity : ContextWrapper
    {
        public Application Application => Application.Current;
        public Android.Views.Window Window { get; } = new Android.Views.Window();
        public Intent Intent { get; set; } = new Intent();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void PerformCreate(Bundle savedInstanceState) => Looper.MainLooper.Invoke(() =>
        {
            OnCreate(savedInstanceState);
            Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        });

        public void PerformStart() => Looper.MainLooper.Invoke(() => { OnStart(); Application.Dispatch(c => c.OnActivityStarted(this)); });
        public void PerformResume() => Looper.MainLooper.Invoke(() => { OnResume(); Application.Dispatch(c => c.OnActivityResumed(this)); });
        public void PerformPause() => Looper.MainLooper.Invoke(() => { OnPause(); Application.Dispatch(c => c.OnActivityPaused(this)); });
        public void PerformStop() => Looper.MainLooper.Invoke(() => { OnStop(); Application.Dispatch(c => c.OnActivityStopped(this)); });
        public void PerformDestroy() => Looper.MainLooper.Invoke(() => { OnDestroy(); Application.Dispatch(c => c.OnActivityDestroyed(this)); });

        /// <summary>Delivers a new intent to the running activity (a tapped notification, a deep link).</summary>
        public void PerformNewIntent(Intent intent) => Looper.MainLooper.Invoke(() => { Intent = intent; OnNewIntent(intent); });

        /// <summary>
        /// Starts an activity for a result. The screens the stand-in knows (Google sign-in) answer through
        /// OnActivityResult; any other screen is recorded in HostDevice.StartedActivities and comes back
        /// canceled, as when the user backs out.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            HostDevice.StartedActivities.Enqueue(new Intent(intent));
            var answer = intent.Screen?.Invoke() ?? Tuple.Create(Result.Canceled, (Intent)null);
            new Handler(Looper.MainLooper).Post(() => OnActivityResult(requestCode, answer.Item1, answer.Item2));
        }

        /// <summary>The stand-in device grants every runtime permission asked for.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = permissions.Select(_ => Permission.Granted).ToArray();
            new Handler(Looper.MainLooper).Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }

    public class Service : ContextWrapper
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x4000000,
        UpdateCurrent = 0x8000000,
        CancelCurrent = 0x10000000,
        NoCreate = 0x20000000,
    }

    /// <summary>
    /// A pending intent kept by the system: one per kind, request code and matching intent. Send runs it:
    /// a broadcast reaches a new instance of its receiver on the main thread; an activity intent is started.
    /// </summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        static readonly List<PendingIntent> Live = new List<PendingIntent>();

        readonly bool _isBroadcast;
        readonly int _requestCode;

        PendingIntent(bool isBroadcast, int requestCode, Intent intent)
        {
            _isBroadcast = isBroadcast;
            _requestCode = requestCode;
            Intent = intent;
        }

        /// <summary>The intent as it stands (UpdateCurrent replaces its extras).</summary>
        public Intent Intent { get; private set; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(false, requestCode, intent, flags);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(true, requestCode, intent, flags);

        static PendingIntent Get(bool isBroadcast, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (Live)
            {
                var existing = Live.FirstOrDefault(p => p._isBroadcast == isBroadcast && p._requestCode == requestCode && p.Intent.FilterEquals(intent));
                if (flags.HasFlag(PendingIntentFlags.NoCreate)) return existing;
                if (existing != null)
                {
                    if (flags.HasFlag(PendingIntentFlags.CancelCurrent)) Live.Remove(existing);
                    else
                    {
                        if (flags.HasFlag(PendingIntentFlags.UpdateCurrent)) existing.Intent = new Intent(intent);
                        return existing;
                    }
                }
                var created = new PendingIntent(isBroadcast, requestCode, new Intent(intent));
                Live.Add(created);
                return created;
            }
        }

        public void Cancel()
        {
            // A canceled pending intent is only dropped from the list here, so a holder can still
            // Send it; on Android, sending a canceled one throws PendingIntent.CanceledException.
            lock (Live) Live.Remove(this);
        }

        public void Send() => SendAsync();

        /// <summary>Runs the intent and completes when its receiver has finished (at once for an activity).</summary>
        public Task SendAsync()
        {
            var intent = new Intent(Intent);
            // A broadcast with no component, or one naming a type that is not a BroadcastReceiver,
            // is queued here as a started activity, whereas Android delivers it to the matching
            // registered receivers.
            if (!_isBroadcast || intent.Component == null || !typeof(BroadcastReceiver).IsAssignableFrom(intent.Component))
            {
                HostDevice.StartedActivities.Enqueue(intent);
                return Task.CompletedTask;
            }
            BroadcastReceiver.PendingResult pending = null;
            Looper.MainLooper.Invoke(() =>
            {
                var receiver = (BroadcastReceiver)Activator.CreateInstance(intent.Component);
                pending = receiver.Receive(Application.Context, intent);
            });
            return pending.Finished;
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3,
    }

    /// <summary>
    /// Keeps the alarms set. An alarm set again with the same pending intent replaces the earlier one. The
    /// host fires the due ones with DeliverDueAlarmsAsync.
    /// </summary>
    public class AlarmManager : Java.Lang.Object
    {
        readonly List<Alarm> _alarms = new List<Alarm>();

        /// <summary>
        /// This is always true here; from Android 12 the real call can return false when the app
        /// may not set exact alarms.
        /// </summary>
        public bool CanScheduleExactAlarms() => true;

        /// <summary>
        /// Inexact and exact alarms are kept alike and fire only when the host calls
        /// DeliverDueAlarmsAsync, never on their own as they do on Android.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Add(type, triggerAtMillis, operation, false);
        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) => Add(type, triggerAtMillis, operation, true);
        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Add(type, triggerAtMillis, operation, true);

        public void Cancel(PendingIntent operation)
        {
            lock (_alarms) _alarms.RemoveAll(a => a.Operation == operation);
        }

        void Add(AlarmType type, long triggerAtMillis, PendingIntent operation, bool exact)
        {
            if (operation == null) throw new ArgumentNullException(nameof(operation));
            lock (_alarms)
            {
                _alarms.RemoveAll(a => a.Operation == operation);
                _alarms.Add(new Alarm(type, triggerAtMillis, operation, exact));
            }
        }

        /// <summary>The alarms waiting to fire, earliest first.</summary>
        public IReadOnlyList<Alarm> Alarms
        {
            get { lock (_alarms) return _alarms.OrderBy(a => a.TriggerAtMillis).ToList(); }
        }

        /// <summary>
        /// Fires every alarm due at <paramref name="now"/> (default: the current time), earliest first, each
        /// once, and completes when their receivers have finished. Returns how many fired.
        /// </summary>
        public async Task<int> DeliverDueAlarmsAsync(DateTimeOffset? now = null)
        {
            // The alarm type is ignored: every trigger time is compared with Unix time, while
            // Android measures ElapsedRealtime alarms from boot. An ElapsedRealtime alarm set for
            // an uptime of 3,600,000 ms lies far below any current Unix time in milliseconds, so
            // it fires on the next delivery.
            var nowMillis = (now ?? DateTimeOffset.UtcNow).ToUnixTimeMilliseconds();
            List<Alarm> due;
            lock (_alarms)
            {
                due = _alarms.Where(a => a.TriggerAtMillis <= nowMillis).OrderBy(a => a.TriggerAtMillis).ToList();
                foreach (var alarm in due) _alarms.Remove(alarm);
            }
            foreach (var alarm in due)
                await alarm.Operation.SendAsync().ConfigureAwait(false);
            return due.Count;
        }

        public sealed class Alarm
        {
            internal Alarm(AlarmType type, long triggerAtMillis, PendingIntent operation, bool exact)
            {
                Type = type; TriggerAtMillis = triggerAtMillis; Operation = operation; Exact = exact;
            }
            public AlarmType Type { get; }
            public long TriggerAtMillis { get; }
            public DateTimeOffset TriggerAt => DateTimeOffset.FromUnixTimeMilliseconds(TriggerAtMillis);
            public PendingIntent Operation { get; }
            public bool Exact { get; }
        }
    }

    [Flags]
    public enum NotificationDefaults
    {
        All = -1,
    }

    [Flags]
    public enum NotificationFlags
    {
        Insistent = 0x4,
        OngoingEvent = 0x2,
        AutoCancel = 0x10,
    }

    public enum NotificationImportance
    {
        Low = 2,
        Default = 3,
        High = 4,
    }

    public enum NotificationPriority
    {
        Low = -1,
        Default = 0,
        Max = 2,
    }

    public enum NotificationVisibility
    {
        Public = 1,
    }

    /// <summary>A built notification: what NotificationCompat.Builder was given.</summary>
    public class Notification : Java.Lang.Object
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";

        public Bundle Extras { get; set; } = new Bundle();
        public NotificationFlags Flags { get; set; }
        public string ChannelId { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public int SmallIcon { get; internal set; }
        public long When { get; internal set; }
        public int Priority { get; internal set; }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        bool _showBadge = true;

        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id; Name = name; Importance = importance;
        }

        public string Id { get; }
        public string Name { get; set; }
        public NotificationImportance Importance { get; set; }
        public string Group { get; set; }
        public int LightColor { get; set; }
        public Android.Net.Uri Sound { get; private set; } = Android.Media.RingtoneManager.GetDefaultUri(Android.Media.RingtoneType.Notification);
        public Android.Media.AudioAttributes AudioAttributes { get; private set; } = new Android.Media.AudioAttributes();

        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) { Sound = sound; AudioAttributes = audioAttributes; }
        public void SetShowBadge(bool showBadge) => _showBadge = showBadge;
        public bool CanShowBadge() => _showBadge;
    }

    public class NotificationChannelGroup : Java.Lang.Object
    {
        public NotificationChannelGroup(string id, string name) { Id = id; Name = name; }
        public string Id { get; }
        public string Name { get; internal set; }
    }

    /// <summary>
    /// Keeps channels, channel groups and the notifications posted. As on API 26 and later, a notification
    /// whose channel does not exist is dropped, and recreating a channel changes only its name and group.
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        readonly object _lock = new object();
        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();
        readonly Dictionary<string, NotificationChannelGroup> _groups = new Dictionary<string, NotificationChannelGroup>();
        readonly Dictionary<int, StatusBarNotification> _active = new Dictionary<int, StatusBarNotification>();

        /// <summary>
        /// This is always true here, while on a device the user can turn off the app's
        /// notifications.
        /// </summary>
        public bool AreNotificationsEnabled() => true;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_lock)
            {
                if (_channels.TryGetValue(channel.Id, out var existing))
                {
                    existing.Name = channel.Name;
                    existing.Group = channel.Group;
                }
                else _channels[channel.Id] = channel;
            }
        }

        public void CreateNotificationChannelGroup(NotificationChannelGroup group)
        {
            lock (_lock)
            {
                if (_groups.TryGetValue(group.Id, out var existing)) existing.Name = group.Name;
                else _groups[group.Id] = group;
            }
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (_lock) return channelId != null && _channels.TryGetValue(channelId, out var c) ? c : null;
        }

        /// <summary>Deletes the channel and the notifications posted on it.</summary>
        public void DeleteNotificationChannel(string channelId)
        {
            lock (_lock)
            {
                _channels.Remove(channelId);
                foreach (var id in _active.Where(a => a.Value.Notification.ChannelId == channelId).Select(a => a.Key).ToList())
                    _active.Remove(id);
            }
        }

        public void Cancel(int id)
        {
            lock (_lock) _active.Remove(id);
        }

        public StatusBarNotification[] GetActiveNotifications()
        {
            lock (_lock) return _active.Values.ToArray();
        }

        /// <summary>The channel groups created, by id.</summary>
        public IReadOnlyList<NotificationChannelGroup> ChannelGroups
        {
            get { lock (_lock) return _groups.Values.ToList(); }
        }

        internal void Notify(int id, Notification notification)
        {
            lock (_lock)
            {
                if (notification.ChannelId == null || !_channels.ContainsKey(notification.ChannelId))
                {
                    Console.Error.WriteLine($"NotificationManager: no channel \"{notification.ChannelId}\"; notification {id} not posted.");
                    return;
                }
                _active[id] = new StatusBarNotification(id, notification);
            }
        }
    }

    /// <summary>
    /// A dialog. Show puts it on the stand-in screen (HostDevice.ShownDialogs) where the host can press
    /// its buttons (GetButton(...).PerformClick()).
    /// </summary>
    public class Dialog : Java.Lang.Object
    {
        readonly Dictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>> _buttons = new Dictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>>();
        readonly Dictionary<int, Android.Widget.Button> _buttonViews = new Dictionary<int, Android.Widget.Button>();

        public Dialog(Context context) { Context = context; }

        public Context Context { get; }
        public Android.Views.Window Window { get; } = new Android.Views.Window();
        public bool IsShowing { get; private set; }
        public event EventHandler CancelEvent;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
            => _buttons[whichButton] = Tuple.Create(text, handler);

        public virtual void Show()
        {
            IsShowing = true;
            HostDevice.ShownDialogs.Enqueue(this);
        }

        /// <summary>
        /// Hide and Dismiss only clear IsShowing, so the dialog stays in HostDevice.ShownDialogs,
        /// and no dismiss listener is told as it would be on Android.
        /// </summary>
        public void Hide() => IsShowing = false;
        public void Dismiss() => IsShowing = false;

        /// <summary>Cancels the dialog, as the back key does.</summary>
        public void Cancel()
        {
            Dismiss();
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This is always null here, whatever the id, while Android searches the dialog's window
        /// for the view.
        /// </summary>
        public virtual T FindViewById<T>(int id) where T : Android.Views.View => null;

        /// <summary>The button set for <paramref name="whichButton"/> (a DialogButtonType), or null.</summary>
        public Android.Widget.Button GetButton(int whichButton)
        {
            if (!_buttons.TryGetValue(whichButton, out var button)) return null;
            if (!_buttonViews.TryGetValue(whichButton, out var view))
            {
                view = new Android.Widget.Button(Context) { Text = button.Item1 };
                view.Click += (s, e) =>
                {
                    // The dialog is dismissed before the button handler runs, so the handler
                    // already sees IsShowing false; on Android the click is handled before the
                    // dismiss.
                    Dismiss();
                    button.Item2?.Invoke(this, new DialogClickEventArgs(whichButton));
                };
                _buttonViews[whichButton] = view;
            }
            return view;
        }
    }

    public class DatePickerDialog : Dialog
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            DatePicker = new Android.Widget.DatePicker(context) { DateTime = new DateTime(year, monthOfYear + 1, dayOfMonth) };
            // The callback is kept, but nothing in this stub calls it, whereas Android's dialog
            // raises it when the user sets a date.
            _callBack = callBack;
        }

        readonly EventHandler<DateSetEventArgs> _callBack;
        public Android.Widget.DatePicker DatePicker { get; }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) { Date = date; }
            public DateTime Date { get; }
        }
    }

    public class TimePickerDialog : Dialog
    {
        public TimePickerDialog(Context context) : base(context) { }
    }
}

namespace Android.Service.Notification
{
    public class StatusBarNotification : Java.Lang.Object
    {
        public StatusBarNotification(int id, Android.App.Notification notification) { Id = id; Notification = notification; }
        public int Id { get; }
        public Android.App.Notification Notification { get; }
    }
}
