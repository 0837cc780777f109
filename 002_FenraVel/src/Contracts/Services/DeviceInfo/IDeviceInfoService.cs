/*
 * Device, OS, app, locale, time zone, carrier, network and power details, plus a few device
 * actions such as opening URLs, status bar visibility and keeping the screen on. Most values are
 * read-only strings; battery state comes back as DeviceBatteryStatus and power source as
 * DevicePowerSource.
 */
using FenraVel.Common.PCL.Contracts.Enums;

namespace FenraVel.Contracts.Services.DeviceInfo
{
    /// <summary>
    /// Unknown is the zero default, so an unset power source reads as Unknown.
    /// </summary>
    public enum DevicePowerSource
    {
        Unknown, Battery, Ac, Usb, Wireless
    }

    public interface IDeviceInfoService
    {
        string AppVersion { get; }
        string Model { get; }
        string Manufacturer { get; }
        bool IsNetworkAvailable { get; }
        string OS { get; }
        string OsBuild { get; }
        string OSVersion { get; }
        string Locale { get; }
        string TimeZoneRegion { get; }
        string TimeZoneOffset { get; }
        string TimeZoneOffsetForAnalytics { get; }
        string AppBuild { get; }
        string CarrierCountry { get; }
        string CarrierName { get; }
        string CountryCode { get; }
        string OsApiLevel { get; }
        string ScreenSize { get; }
        string AppNamespace { get; }
        void NavigateToUrl(string url);
        void UpdateStatusBarVisibility(bool isVisible);
        bool IsAnimationEnabled();
        bool IsPdfViewerAvailable();
        /// <summary>
        /// Pairs with IsPdfViewerAvailable; the interface offers no call to set the flag back on.
        /// </summary>
        void DisableIsPdfViewerAvailableFlag();
        /// <summary>
        /// Returns the charge as an int percentage alongside the separate status and power source
        /// calls.
        /// </summary>
        int GetRemainingChargePercent();
        DeviceBatteryStatus GetBatteryStatus();
        DevicePowerSource GetPowerSource();
        void OverrideAnimationDurationAsNeeded();
        bool OsSupportsNightModeSetting { get; }
        bool IsNightModeEnabled();
        bool IsTrueNightModeIncludedInOS();
        bool IsAppleSignInAvailable();
        void SetKeepScreenOnFlag(bool keepScreenOnFlag);
        void OnAppResumed();
    }
}
