/*
 * Hands the Android project's Application Insights key and Sentry DSN, together with the device
 * info service, to the shared analytics setup.
 */
#nullable enable
using FenraVel.Contracts.Services.DeviceInfo;

namespace DalbeTro.Android.Services.Android
{
    public static class AnalyticsConfiguration
    {
        private const string _appInsightsKey = "YOUR_APP_INSIGHTS_KEY";
        private const string _sentryDsn = "YOUR_SENTRY_DSN";

        internal static void Initialize(IDeviceInfoService deviceInfoService)
        {
            DalbeTro.Services.AnalyticsConfigurationShared.Initialize(deviceInfoService, _appInsightsKey, _sentryDsn);
        }
    }
}
