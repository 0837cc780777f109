/*
 * Reports device, OS, app and environment details, along with battery, network, animation and
 * night-mode state, to shared code. Most string values are read lazily and cached in their backing
 * fields, and a fallback string is cached when the read fails. Carrier, country, screen size,
 * analytics time-zone offset and locale are recomputed by RefreshDynamicValues, which runs on
 * construction and again on OnAppResumed. Battery queries read the sticky battery-changed
 * broadcast. OverrideAnimationDurationAsNeeded sets a flag that IsAnimationEnabled consults
 * afterwards.
 */
using System;
using Java.Text;
using Java.Util;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Telephony;
using Android.Content.PM;
using AndroidX.Core.Content;
using FenraVel.Contracts.Services.DeviceInfo;
using Xamarin.Forms;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.Services;
using Xamarin.Forms.Internals;
using Android.Views;
using Android.Content.Res;

namespace DalbeTro.Android.Services
{
    public class DeviceInfoService : IDeviceInfoService
    {
        readonly Context _context;
        readonly Func<MainActivity> _mainActivityFunc;
        /// <summary>
        /// Set only by OverrideAnimationDurationAsNeeded; when true, IsAnimationEnabled ignores a
        /// zero system animator scale.
        /// </summary>
        bool AnimationDurationOverriden;
        /// <summary>
        /// Holds the Xamarin.Forms ticker that the animation override installs as the default.
        /// </summary>
        Ticker _customTicker;

        public DeviceInfoService(Context context, Func<MainActivity> mainActivityFunc)
        {
            _context = context;
            _mainActivityFunc = mainActivityFunc;
            // Runs here so the carrier, country and screen-size properties have values before
            // their first read, since their getters do not compute anything.
            RefreshDynamicValues();
        }

        #region Dynamic String Values

        string _appVersion;
        public string AppVersion
        {
            get
            {
                // A null field means the value has not been read yet; because the "unknown"
                // fallback is also cached, a failed lookup is never retried for the life of this
                // instance.
                if (_appVersion == null)
                {
                    try
                    {
                        _appVersion = _context.PackageManager.GetPackageInfo(_context.PackageName, 0).VersionName;
                    }
                    catch (Exception)
                    {
                        _appVersion = "unknown";
                    }
                }

                return _appVersion;
            }
        }

        string _model;
        public string Model
        {
            get
            {
                if (_model == null)
                {
                    try
                    {
                        _model = global::Android.OS.Build.Model;
                    }
                    catch (Exception)
                    {
                        _model = "unknown";
                    }
                }

                return _model;
            }
        }

        string _manufacturer;
        public string Manufacturer
        {
            get
            {
                if (_manufacturer == null)
                {
                    try
                    {
                        // Unlike the other fallbacks, this one is capitalised as "Unknown".
                        _manufacturer = global::Android.OS.Build.Manufacturer ?? "Unknown";
                    }
                    catch
                    {
                        _manufacturer = "Unknown";
                    }
                }

                return _manufacturer;
            }
        }

        public string OS => "Android";

        /// <summary>
        /// This property is not cached, so Build.Id is read on every access.
        /// </summary>
        public string OsBuild
        {
            get
            {
                try
                {
                    return global::Android.OS.Build.Id ?? "unknown";
                }
                catch
                {
                    return "unknown";
                }
            }
        }

        string _osVersion;
        public string OSVersion
        {
            get
            {
                if (_osVersion == null)
                {
                    try
                    {
                        _osVersion = global::Android.OS.Build.VERSION.Release;
                    }
                    catch (Exception)
                    {
                        _osVersion = "unknown";
                    }
                }

                return _osVersion;
            }
        }

        string _locale;
        public string Locale
        {
            get
            {
                if (_locale == null)
                {
                    try
                    {
                        // Java formats locales with underscores, so "en_US" becomes "en-US"; on
                        // failure an empty string is cached instead of "unknown".
                        _locale = Java.Util.Locale.Default.ToString().Replace("_", "-");
                    }
                    catch (Exception)
                    {
                        _locale = string.Empty;
                    }
                }

                return _locale;
            }
        }

        string _timeZoneRegion;
        public string TimeZoneRegion
        {
            get
            {
                if (_timeZoneRegion == null)
                {
                    try
                    {
                        // The Java zone ID, for example "America/New_York", is cached until
                        // RefreshDynamicValues clears the locale; this field itself is never
                        // cleared, so a zone change is not picked up here.
                        _timeZoneRegion = Java.Util.TimeZone.Default.ID;
                    }
                    catch (Exception)
                    {
                        _timeZoneRegion = "UTC";
                    }
                }
                return _timeZoneRegion;
            }
        }

        public string TimeZoneOffset
        {
            get
            {
                string format;
                // The "Z" pattern yields an RFC 822 offset such as "+0530" or "-0400", and it is
                // recomputed on every read.
                using (var formatter = new SimpleDateFormat("Z")) // dispose SimpleDateFormat after use
                {
                    format = formatter.Format(Calendar.Instance.Time);
                }
                return format;
            }
        }

        string _osApiLevel;
        public string OsApiLevel
        {
            get
            {
                if (_osApiLevel == null)
                {
                    try
                    {
                        // SdkInt is an enum, so the cast yields the numeric API level, for example
                        // "29".
                        _osApiLevel = ((int)global::Android.OS.Build.VERSION.SdkInt).ToString();
                    }
                    catch (Exception)
                    {
                        _osApiLevel = "unknown";
                    }
                }

                return _osApiLevel;
            }
        }

        public string AppNamespace
        {
            get
            {
                try
                {
                    return _context.PackageName;
                }
                catch (Exception)
                {
                    return "unknown";
                }
            }
        }

        string _appBuild;
        public string AppBuild
        {
            get
            {
                if (_appBuild == null)
                {
                    try
                    {
                        var packageInfo = _context.PackageManager.GetPackageInfo(_context.PackageName, 0);
                        // Only the integer version code is reported, not the version name that
                        // AppVersion returns.
                        _appBuild = packageInfo.VersionCode.ToString();
                    }
                    catch (Exception)
                    {
                        _appBuild = "unknown";
                    }
                }

                return _appBuild;
            }
        }

        /// <summary>
        /// These nullable fields are written only by RefreshDynamicValues and stay null when there
        /// is no telephony service or the read fails.
        /// </summary>
        private string? _carrierCountry;
        public string CarrierCountry => _carrierCountry;

        private string? _carrierName;
        public string CarrierName => _carrierName;

        private string? _countryCode;
        public string CountryCode => _countryCode;

        private string? _screenSize;
        public string ScreenSize => _screenSize;

        private string _timeZoneOffsetForAnalytics;
        public string TimeZoneOffsetForAnalytics
        {
            get
            {
                // Worked example: an offset of -14400000 ms gives 240 minutes, which is 4 h 0 m,
                // so "-PT4H"; +19800000 ms gives 330 minutes, which is 5 h 30 m, so "+PT5H30M"; a
                // zero offset yields "+PT0H".
                if (_timeZoneOffsetForAnalytics == null)
                {
                    try
                    {
                        int offsetInMillis = Java.Util.TimeZone.Default.GetOffset(Java.Lang.JavaSystem.CurrentTimeMillis());
                        string sign = offsetInMillis < 0 ? "-" : "+";
                        int offsetInMinutesTotal = System.Math.Abs(offsetInMillis) / 60000;
                        int hours = offsetInMinutesTotal / 60;
                        int minutes = offsetInMinutesTotal % 60;

                        // Format is -PT4H or +PT5H30M
                        if (minutes == 0)
                        {
                            _timeZoneOffsetForAnalytics = $"{sign}PT{hours}H";
                        }
                        else
                        {
                            _timeZoneOffsetForAnalytics = $"{sign}PT{hours}H{minutes}M";
                        }
                    }
                    catch
                    {
                        _timeZoneOffsetForAnalytics = "+PT0H";
                    }
                }

                return _timeZoneOffsetForAnalytics;
            }
        }

        private void RefreshDynamicValues()
        {
            try
            {
                var telephonyManager = _context.GetSystemService(Context.TelephonyService) as TelephonyManager;

                if (telephonyManager != null)
                {
                    _carrierName = telephonyManager.NetworkOperatorName;
                    // Both the carrier country and the country code come from the SIM's ISO code,
                    // lowercased, for example "us".
                    _carrierCountry = telephonyManager.SimCountryIso?.ToLower();
                    _countryCode = telephonyManager.SimCountryIso?.ToLower();
                }
            }
            catch (Exception)
            {
                _carrierName = null;
                _carrierCountry = null;
                _countryCode = null;
            }

            try
            {
                // The raw pixel dimensions are formatted as width x height, for example
                // "1080x2340".
                var metrics = _context.Resources.DisplayMetrics;
                var widthInPixels = metrics.WidthPixels;
                var heightInPixels = metrics.HeightPixels;

                _screenSize = $"{widthInPixels}x{heightInPixels}";
            }
            catch (Exception)
            {
                _screenSize = null;
            }

            // The getter caches, so clearing the field and then reading the property forces the
            // offset to be recomputed, which picks up daylight-saving or time-zone changes on
            // resume.
            _timeZoneOffsetForAnalytics = null;

            var _ = TimeZoneOffsetForAnalytics;

            // The locale is reset and reread the same way, so a language change made while the app
            // was in the background is reflected.
            _locale = null;

            _ = Locale;
        }

        public void OnAppResumed()
        {
            RefreshDynamicValues();
        }
        #endregion Dynamic String Values

        public bool IsNetworkAvailable
        {
            get
            {
                try
                {
                    // ActiveNetworkInfo is null when there is no default network, which reports as
                    // unavailable.
                    var activeConnection = ((ConnectivityManager)_context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                    return activeConnection != null && activeConnection.IsConnected;
                }
                catch (Exception)
                {
                    // When the check itself fails, the result is reported as online so that
                    // callers still attempt their network work.
                    return true;
                }
            }
        }

        public void NavigateToUrl(string url)
        {
            Device.OpenUri(new System.Uri(url, UriKind.Absolute));
        }

        public void UpdateStatusBarVisibility(bool isVisible)
        {
            // Do Nothing for Android
        }

        /// <summary>
        /// Power-save mode takes priority over the override, and the override takes priority over
        /// the system animator scale.
        /// </summary>
        public bool IsAnimationEnabled()
        {
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
            {
                var powerManager = (PowerManager)_context.GetSystemService(Context.PowerService);
                if (powerManager.IsPowerSaveMode)
                {
                    return false;
                }
            }

            if (AnimationDurationOverriden)
            {
                return true;
            }

            var contentResolver = global::Android.App.Application.Context.ContentResolver;
            // A missing setting defaults to 0f, and a scale of 0 means animations are turned off,
            // so both return false.
            var animDurationScale = Settings.Global.GetFloat(contentResolver, Settings.Global.AnimatorDurationScale, 0f);
            return animDurationScale > 0f;
        }

        public bool IsPdfViewerAvailable()
        {
            // This is purely an API-level check; DisableIsPdfViewerAvailableFlag does not affect
            // it.
            return (int)global::Android.OS.Build.VERSION.SdkInt >= 21;
        }

        public void DisableIsPdfViewerAvailableFlag()
        {
        }

        public int GetRemainingChargePercent()
        {
            try
            {
                using (var intentFilter = new IntentFilter(Intent.ActionBatteryChanged))
                {
                    // Registering a null receiver for this sticky broadcast returns the last
                    // battery intent without keeping any registration.
                    using (var batteryStatus = _context.RegisterReceiver(null, intentFilter))
                    {
                        int level = batteryStatus.GetIntExtra(BatteryManager.ExtraLevel, -1);
                        int scale = batteryStatus.GetIntExtra(BatteryManager.ExtraScale, -1);

                        // Example: level 57 with scale 100 gives 57; level 3 with scale 4 gives
                        // Floor(75.0), which is 75.
                        return (int)System.Math.Floor(level * 100d / scale);
                    }
                }
            }
            catch (Exception exc)
            {
                GlobalServices.Analytics.TrackError(exc, "Method", "RemainingChargePercent", true);
            }

            // Reached only when an exception was logged, so 0 also means "could not be read".
            return 0;
        }

        public DeviceBatteryStatus GetBatteryStatus()
        {
            try
            {
                using (var intentFilter = new IntentFilter(Intent.ActionBatteryChanged))
                {
                    using (var batteryStatus = _context.RegisterReceiver(null, intentFilter))
                    {
                        var status = batteryStatus.GetIntExtra(BatteryManager.ExtraStatus, -1);
                        bool isCharging = status == (int)BatteryStatus.Charging || status == (int)BatteryStatus.Full;

                        var chargePlug = batteryStatus.GetIntExtra(BatteryManager.ExtraPlugged, -1);
                        bool usbCharge = chargePlug == (int)BatteryPlugged.Usb;
                        bool acCharge = chargePlug == (int)BatteryPlugged.Ac;
                        bool wirelessCharge = false;
                        wirelessCharge = chargePlug == (int)BatteryPlugged.Wireless;
                        // Any plug source wins over the status extra, so a plugged-in full battery
                        // reports Charging; Full and NotCharging are returned only when nothing is
                        // plugged in.
                        if (usbCharge || acCharge || wirelessCharge)
                        {
                            return DeviceBatteryStatus.Charging;
                        }

                        switch (status)
                        {
                            case (int)BatteryStatus.Charging:
                                return DeviceBatteryStatus.Charging;
                            case (int)BatteryStatus.Discharging:
                                return DeviceBatteryStatus.Discharging;
                            case (int)BatteryStatus.Full:
                                return DeviceBatteryStatus.Full;
                            case (int)BatteryStatus.NotCharging:
                                return DeviceBatteryStatus.NotCharging;
                            default:
                                return DeviceBatteryStatus.Unknown;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                GlobalServices.Analytics.TrackError(exc, "Method", "DeviceBatteryStatus", true);
            }

            return DeviceBatteryStatus.Unknown;

        }

        public DevicePowerSource GetPowerSource()
        {
            try
            {
                using (var intentFilter = new IntentFilter(Intent.ActionBatteryChanged))
                {
                    using (var batteryStatus = _context.RegisterReceiver(null, intentFilter))
                    {
                        var status = batteryStatus.GetIntExtra(BatteryManager.ExtraStatus, -1);
                        bool isCharging = status == (int)BatteryStatus.Charging || status == (int)BatteryStatus.Full;

                        // Despite its name, this holds the raw plug-type extra, which is -1 when
                        // the extra is absent.
                        var usbCharge = batteryStatus.GetIntExtra(BatteryManager.ExtraPlugged, -1);
                        bool usbCharge2 = usbCharge == (int)BatteryPlugged.Usb;
                        bool acCharge = usbCharge == (int)BatteryPlugged.Ac;
                        bool wirelessCharge = false;
                        wirelessCharge = usbCharge == (int)BatteryPlugged.Wireless;
                        // When a plug is detected, USB is checked first, then AC, then wireless.
                        if (usbCharge2 || acCharge || wirelessCharge)
                        {
                            if (usbCharge2)
                            {
                                return DevicePowerSource.Usb;
                            }
                            else if (acCharge)
                            {
                                return DevicePowerSource.Ac;
                            }
                            else if (wirelessCharge)
                            {
                                return DevicePowerSource.Wireless;
                            }

                            return DevicePowerSource.Unknown;
                        }

                        // Returned when no plug type matches, including the -1 default.
                        return DevicePowerSource.Battery;
                    }
                }
            }
            catch (Exception exc)
            {
                GlobalServices.Analytics.TrackError(exc, "Method", "DevicePowerSource", true);
            }

            return DevicePowerSource.Unknown;
        }

        public void OverrideAnimationDurationAsNeeded()
        {
            var contentResolver = global::Android.App.Application.Context.ContentResolver;
            var animDurationScale = Settings.Global.GetFloat(contentResolver, Settings.Global.AnimatorDurationScale, 0f);
            // The override applies only when the system animator scale is 0, which means
            // animations are disabled in settings.
            if (animDurationScale > 0f)
            {
                return;
            }

            try
            {
                // The JNI call invokes ValueAnimator.setDurationScale(float), a static void method
                // matching the "(F)V" signature, to restore a scale of 1.0.
                var clazz = global::Android.Runtime.JNIEnv.FindClass("android/animation/ValueAnimator");
                var methodId = global::Android.Runtime.JNIEnv.GetStaticMethodID(clazz, "setDurationScale", "(F)V");
                global::Android.Runtime.JNIEnv.CallStaticVoidMethod(clazz, methodId, new global::Android.Runtime.JValue(1.0f));
                // A new platform ticker is installed as the Xamarin.Forms default so that Forms
                // animations run at the restored scale.
                _customTicker = Device.PlatformServices.CreateTicker();
                Ticker.SetDefault(_customTicker);
                AnimationDurationOverriden = true;
            }
            catch (Exception exc)
            {
                GlobalServices.Analytics.TrackError(exc, "Method", "ForceAnimatorDurationScaleTo1", true);
                // The flag is cleared on failure, so IsAnimationEnabled falls back to reading the
                // system scale.
                AnimationDurationOverriden = false;
            }
        }

        public bool IsTrueNightModeIncludedInOS()
        {
            return (int)global::Android.OS.Build.VERSION.SdkInt >= 29;
        }

        public bool IsAppleSignInAvailable() { return false; }

        public void SetKeepScreenOnFlag(bool keepScreenOnFlag)
        {
            // The flag is set on the current activity's window; if there is no activity or window,
            // the request is dropped.
            var activity = _mainActivityFunc?.Invoke();
            var window = activity?.Window;
            if (window == null)
            {
                return; //Not currently possible.
            }

            if (keepScreenOnFlag)
            {
                window.AddFlags(WindowManagerFlags.KeepScreenOn);
            }
            else
            {
                window.ClearFlags(WindowManagerFlags.KeepScreenOn);
            }
        }

        public bool OsSupportsNightModeSetting => true;

        public bool IsNightModeEnabled()
        {
            // Masking UiMode with NightMask keeps only the night bits. NightYes and the full mask
            // value count as night mode, while NightNo, NightUndefined and any other value count
            // as day.
            var currentMode = _context.Resources.Configuration.UiMode & UiMode.NightMask;

            switch (currentMode)
            {
                case UiMode.NightNo: return false;
                case UiMode.NightYes: // fall through
                case UiMode.NightMask: return true;
                case UiMode.NightUndefined: // fall through
                default: return false;
            }
        }
    }
}
