// Stand-in for Android.OS, Android.Provider, Android.Telephony, Android.Net, Android.Media and Android.Util
// of Mono.Android: a headless device on mains power, online, with no SIM, at API level 33.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Kitkat = 19,
        M = 23,
        O = 26,
        P = 28,
        S = 31,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static string Id => "STANDIN";
        public static string Manufacturer => "generic";
        public static string Model => "headless";

        public static class VERSION
        {
            public static string Release => "13";
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    /// <summary>A key-value bag, as an Intent's extras or a saved state.</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values;

        public Bundle() { _values = new Dictionary<string, object>(); }
        public Bundle(Bundle other) { _values = other == null ? new Dictionary<string, object>() : new Dictionary<string, object>(other._values); }

        public bool ContainsKey(string key) => key != null && _values.ContainsKey(key);
        public string GetString(string key) => Get(key) as string;
        public void PutString(string key, string value) => Put(key, value);
        public bool IsEmpty => _values.Count == 0;

        internal object Get(string key) => key != null && _values.TryGetValue(key, out var v) ? v : null;
        /// <summary>
        /// A null key makes the Dictionary throw here; Android's Bundle accepts a null key.
        /// </summary>
        internal void Put(string key, object value) => _values[key] = value;
        internal void PutAll(Bundle other) { foreach (var kv in other._values) _values[kv.Key] = kv.Value; }
    }

    public enum WakeLockFlags
    {
        Partial = 1,
    }

    /// <summary>Power state of the host: never in power-save mode; wake locks count their holds.</summary>
    public class PowerManager : Java.Lang.Object
    {
        public bool IsPowerSaveMode => false;

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock(tag);

        public class WakeLock : Java.Lang.Object
        {
            DateTime _heldUntilUtc = DateTime.MinValue;
            internal WakeLock(string tag) { Tag = tag; }
            public string Tag { get; }
            public bool IsHeld => DateTime.UtcNow < _heldUntilUtc;
            /// <summary>Holds the lock for the given milliseconds.</summary>
            public void Acquire(long timeout) => _heldUntilUtc = DateTime.UtcNow.AddMilliseconds(timeout);
            /// <summary>
            /// A single Release ends every hold here, and a second Acquire only moves the deadline;
            /// Android's default reference-counted wake lock stays held until each Acquire has its
            /// own Release.
            /// </summary>
            public void Release()
            {
                if (!IsHeld) throw new InvalidOperationException("WakeLock under-locked " + Tag);
                _heldUntilUtc = DateTime.MinValue;
            }
        }
    }

    public static class BatteryManager
    {
        public const string ExtraLevel = "level";
        public const string ExtraPlugged = "plugged";
        public const string ExtraScale = "scale";
        public const string ExtraStatus = "status";
    }

    public enum BatteryStatus
    {
        Unknown = 1,
        Charging = 2,
        Discharging = 3,
        NotCharging = 4,
        Full = 5,
    }

    public enum BatteryPlugged
    {
        Ac = 1,
        Usb = 2,
        Wireless = 4,
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionChannelNotificationSettings = "android.settings.CHANNEL_NOTIFICATION_SETTINGS";
        public const string ExtraAppPackage = "android.provider.extra.APP_PACKAGE";
        public const string ExtraChannelId = "android.provider.extra.CHANNEL_ID";

        public static class Global
        {
            public const string AnimatorDurationScale = "animator_duration_scale";

            public static float GetFloat(Android.Content.ContentResolver cr, string name, float def)
                => cr.GlobalSettings.TryGetValue(name, out var value) ? value : def;
        }
    }
}

namespace Android.Telephony
{
    /// <summary>The stand-in host has no SIM: operator and country are empty.</summary>
    public class TelephonyManager : Java.Lang.Object
    {
        public string NetworkOperatorName => string.Empty;
        public string SimCountryIso => string.Empty;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string _uriString;
        Uri(string uriString) { _uriString = uriString; }
        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));
        public override string ToString() => _uriString;
    }

    /// <summary>The host is online (the app's cloud service is an in-process stand-in).</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// This is never null here; Android returns null when no network is active.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo();
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => true;
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4,
    }

    public static class RingtoneManager
    {
        /// <summary>
        /// Any type other than Alarm or Notification, including combined flags, gives the ringtone
        /// URI here; Android returns null for a type it does not know.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
            => Android.Net.Uri.Parse("content://settings/system/" + (type == RingtoneType.Alarm ? "alarm_alert" : type == RingtoneType.Notification ? "notification_sound" : "ringtone"));
    }

    public class AudioAttributes : Java.Lang.Object
    {
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public DisplayMetrics() { }
        public float Density { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }

        /// <summary>The stand-in screen: 1080 x 1920 pixels at density 3.</summary>
        internal static DisplayMetrics HostScreen() => new DisplayMetrics { Density = 3f, WidthPixels = 1080, HeightPixels = 1920 };
    }
}
