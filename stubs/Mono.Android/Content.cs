// Stand-in for Android.Content, Android.Content.PM and Android.Content.Res of Mono.Android: contexts over
// the host's file system (files under $DALBETRO_HOME/files), intents and their extras kept in dictionaries,
// broadcast receivers the host can deliver to, and the package, resources and clipboard of one app.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.OS;

namespace Android.Content
{
    /// <summary>
    /// The app's context. Every context of the process shares the same system services, folders and
    /// package, as on a device.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string ClipboardService = "clipboard";
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string TelephonyService = "phone";
        public const string WindowService = "window";

        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual string PackageName => HostDevice.PackageName;
        public virtual Android.Content.PM.ApplicationInfo ApplicationInfo => new Android.Content.PM.ApplicationInfo(PackageName);
        public virtual Android.Content.PM.PackageManager PackageManager => HostDevice.PackageManager;
        public virtual Android.Content.Res.Resources Resources => HostDevice.Resources;
        public virtual Android.Content.Res.AssetManager Assets => HostDevice.Assets;
        public virtual ContentResolver ContentResolver => HostDevice.ContentResolver;

        /// <summary>The app's private files: $DALBETRO_HOME/files.</summary>
        public virtual Java.IO.File FilesDir => new Java.IO.File(HostDevice.Folder("files"));
        /// <summary>The app's cache: $DALBETRO_HOME/cache.</summary>
        public virtual Java.IO.File CacheDir => new Java.IO.File(HostDevice.Folder("cache"));

        public virtual Java.Lang.Object GetSystemService(string name) => HostDevice.GetSystemService(name);

        /// <summary>
        /// Returns the current sticky broadcast that matches the filter (the battery state), or null. The
        /// stand-in device sends no other broadcasts, so a receiver given here hears nothing more.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
            => filter.Actions.Contains(Intent.ActionBatteryChanged) ? HostDevice.BatteryState() : null;

        /// <summary>Starts the activity the intent names; the host sees it in <see cref="HostDevice.StartedActivities"/>.</summary>
        public virtual void StartActivity(Intent intent)
        {
            if (intent == null) throw new ArgumentNullException(nameof(intent));
            HostDevice.StartedActivities.Enqueue(new Intent(intent));
        }
    }

    public class ContextWrapper : Context
    {
    }

    /// <summary>The device's settings store.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal readonly ConcurrentDictionary<string, float> GlobalSettings = new ConcurrentDictionary<string, float>(
            new Dictionary<string, float> { { Android.Provider.Settings.Global.AnimatorDurationScale, 1f } });
    }

    /// <summary>
    /// The stand-in device shared by every context: its folders, system services, the activities started
    /// and the receivers registered. The host reads it to see what the app asked of the device.
    /// </summary>
    public static class HostDevice
    {
        static readonly Lazy<Dictionary<string, Java.Lang.Object>> Services = new Lazy<Dictionary<string, Java.Lang.Object>>(() => new Dictionary<string, Java.Lang.Object>
        {
            { Context.AlarmService, new AlarmManager() },
            { Context.NotificationService, new NotificationManager() },
            { Context.PowerService, new PowerManager() },
            { Context.ConnectivityService, new Android.Net.ConnectivityManager() },
            { Context.TelephonyService, new Android.Telephony.TelephonyManager() },
            { Context.ClipboardService, new ClipboardManager() },
            { Context.WindowService, new Android.Views.WindowManager() },
        }, LazyThreadSafetyMode.ExecutionAndPublication);

        internal const string PackageName = "dalbetro.android";
        internal static readonly Android.Content.PM.PackageManager PackageManager = new Android.Content.PM.PackageManager();
        internal static readonly Android.Content.Res.Resources Resources = new Android.Content.Res.Resources();
        internal static readonly Android.Content.Res.AssetManager Assets = new Android.Content.Res.AssetManager();
        internal static readonly ContentResolver ContentResolver = new ContentResolver();

        /// <summary>Intents of the activities the app started (settings screens, mail, store page ...), oldest first.</summary>
        public static ConcurrentQueue<Intent> StartedActivities { get; } = new ConcurrentQueue<Intent>();

        /// <summary>Dialogs the app showed, oldest first (see Dialog.IsShowing and Dialog.GetButton).</summary>
        public static ConcurrentQueue<Dialog> ShownDialogs { get; } = new ConcurrentQueue<Dialog>();

        /// <summary>Toasts the app showed, oldest first.</summary>
        public static ConcurrentQueue<Android.Widget.Toast> Toasts { get; } = new ConcurrentQueue<Android.Widget.Toast>();

        /// <summary>$DALBETRO_HOME, or a folder in the temp directory when it is unset.</summary>
        public static string Home
        {
            get
            {
                var home = Environment.GetEnvironmentVariable("DALBETRO_HOME");
                return string.IsNullOrWhiteSpace(home) ? Path.Combine(Path.GetTempPath(), "DalbeTro") : home;
            }
        }

        public static AlarmManager AlarmManager => (AlarmManager)GetSystemService(Context.AlarmService);
        public static NotificationManager NotificationManager => (NotificationManager)GetSystemService(Context.NotificationService);

        internal static string Folder(string name)
        {
            var path = Path.Combine(Home, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// As on a device, the process's home is the app's files folder, so the special folders .NET reads
        /// from HOME and the XDG variables lie inside $DALBETRO_HOME/files: Personal and MyDocuments at
        /// files, LocalApplicationData at files/.local/share, ApplicationData at files/.config.
        /// </summary>
        internal static void UseFilesAsProcessHome()
        {
            var files = Folder("files");
            Environment.SetEnvironmentVariable("HOME", files);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder(Path.Combine("files", ".local", "share")));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder(Path.Combine("files", ".config")));
        }

        internal static Java.Lang.Object GetSystemService(string name)
            => name != null && Services.Value.TryGetValue(name, out var service) ? service : null;

        /// <summary>The sticky battery broadcast: on mains power, full.</summary>
        internal static Intent BatteryState()
        {
            var intent = new Intent(Intent.ActionBatteryChanged);
            intent.PutExtra(BatteryManager.ExtraLevel, 100);
            intent.PutExtra(BatteryManager.ExtraScale, 100);
            intent.PutExtra(BatteryManager.ExtraStatus, (int)BatteryStatus.Full);
            intent.PutExtra(BatteryManager.ExtraPlugged, (int)BatteryPlugged.Ac);
            return intent;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
    }

    /// <summary>An intent: action, data, type, flags, target component and extras kept in a Bundle.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";

        readonly Bundle _extras = new Bundle();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(Intent o)
        {
            Action = o.Action; Data = o.Data; Type = o.Type; Flags = o.Flags; Component = o.Component; Screen = o.Screen;
            _extras.PutAll(o._extras);
        }

        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        /// <summary>The class the intent is addressed to (an activity, receiver or service), or null.</summary>
        public Type Component { get; private set; }

        /// <summary>The stand-in screen that answers this intent when started for a result (see Activity.StartActivityForResult).</summary>
        internal Func<Tuple<Result, Intent>> Screen { get; set; }

        /// <summary>A copy of the extras, or null when there are none.</summary>
        public Bundle Extras => _extras.IsEmpty ? null : new Bundle(_extras);

        public bool HasExtra(string name) => _extras.ContainsKey(name);
        public string GetStringExtra(string name) => _extras.Get(name) as string;
        public int GetIntExtra(string name, int defaultValue) => _extras.Get(name) is int i ? i : defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.Get(name) is bool b ? b : defaultValue;

        public Intent PutExtra(string name, string value) { _extras.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { _extras.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { _extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { _extras.Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { _extras.Put(name, value); return this; }
        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) { _extras.Put(name, value); return this; }

        public Intent PutExtras(Bundle extras)
        {
            if (extras != null) _extras.PutAll(extras);
            return this;
        }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        /// <summary>Two intents match for a PendingIntent when action, data, type and component match (extras do not count).</summary>
        internal bool FilterEquals(Intent other)
            => other != null && Action == other.Action && Data?.ToString() == other.Data?.ToString() && Type == other.Type && Component == other.Component;
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action) { Actions = new List<string> { action }; }
        internal List<string> Actions { get; }
    }

    /// <summary>
    /// Receives broadcasts. The host delivers one through AlarmManager.DeliverDueAlarms (or
    /// PendingIntent.Send); a receiver that called GoAsync finishes later through its PendingResult.
    /// </summary>
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        PendingResult _pendingResult;

        public abstract void OnReceive(Context context, Intent intent);

        public PendingResult GoAsync()
        {
            _pendingResult = new PendingResult();
            return _pendingResult;
        }

        /// <summary>Runs OnReceive and returns the work still pending (finished at once unless GoAsync was called).</summary>
        internal PendingResult Receive(Context context, Intent intent)
        {
            _pendingResult = null;
            OnReceive(context, intent);
            var pending = _pendingResult ?? new PendingResult();
            if (_pendingResult == null) pending.Finish();
            return pending;
        }

        public class PendingResult
        {
            readonly TaskCompletionSourceWrapper _done = new TaskCompletionSourceWrapper();
            public void Finish() => _done.SetDone();
            /// <summary>Completes when the receiver has finished its work.</summary>
            public System.Threading.Tasks.Task Finished => _done.Task;
        }

        internal sealed class TaskCompletionSourceWrapper
        {
            readonly System.Threading.Tasks.TaskCompletionSource<bool> _tcs = new System.Threading.Tasks.TaskCompletionSource<bool>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
            public System.Threading.Tasks.Task Task => _tcs.Task;
            public void SetDone() => _tcs.TrySetResult(true);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
        public string Name { get; set; }
    }

    public class ClipData : Java.Lang.Object
    {
        ClipData(string label, string text) { Label = label; Text = text; }
        public string Label { get; }
        public string Text { get; }
        public static ClipData NewPlainText(string label, string text) => new ClipData(label, text);
    }

    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get; set; }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.OS
{
    public interface IParcelable : Android.Runtime.IJavaObject
    {
    }
}

namespace Android.Content.PM
{
    public class ApplicationInfo : Java.Lang.Object
    {
        internal ApplicationInfo(string packageName) { PackageName = packageName; }
        public string PackageName { get; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(string versionName, int versionCode) { VersionName = versionName; VersionCode = versionCode; }
        public string VersionName { get; }
        public int VersionCode { get; }
    }

    [Flags]
    public enum PackageInfoFlags
    {
        None = 0,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    /// <summary>The one app installed: its label and the version of the program the host runs.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public string GetApplicationLabel(ApplicationInfo info) => "DalbeTro";

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Android.Content.HostDevice.PackageName)
                throw new InvalidOperationException("Package not installed: " + packageName);
            var version = (System.Reflection.Assembly.GetEntryAssembly() ?? typeof(PackageManager).Assembly).GetName().Version ?? new Version(1, 0);
            return new PackageInfo($"{version.Major}.{version.Minor}.{Math.Max(0, version.Build)}", version.Major * 10000 + version.Minor * 100 + Math.Max(0, version.Build));
        }
    }
}

namespace Android.Content.Res
{
    [Flags]
    public enum UiMode
    {
        NightUndefined = 0,
        NightNo = 0x10,
        NightYes = 0x20,
        NightMask = 0x30,
    }

    public class Configuration : Java.Lang.Object
    {
        public UiMode UiMode { get; set; } = UiMode.NightNo;
    }

    public class AssetManager : Java.Lang.Object
    {
    }

    /// <summary>
    /// The resource table: Android's own strings, and ids handed out by name (GetIdentifier) so that views
    /// can be found again by them. The app's own strings are not compiled into the stand-in: they read empty.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        readonly ConcurrentDictionary<string, int> _identifiers = new ConcurrentDictionary<string, int>();
        int _nextIdentifier = 0x01020000;

        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = Android.Util.DisplayMetrics.HostScreen();

        public int GetIdentifier(string name, string defType, string defPackage)
            => _identifiers.GetOrAdd(defType + "/" + name, _ => Interlocked.Increment(ref _nextIdentifier));

        public string GetString(int resId)
        {
            switch (resId)
            {
                case Android.Resource.String.Ok: return "OK";
                case Android.Resource.String.Cancel: return "Cancel";
                default: return string.Empty;
            }
        }
    }
}

namespace Android
{
    /// <summary>Android's own resource ids.</summary>
    public static class Resource
    {
        public static class String
        {
            public const int Cancel = 0x01040000;
            public const int Ok = 0x0104000a;
        }
    }
}
