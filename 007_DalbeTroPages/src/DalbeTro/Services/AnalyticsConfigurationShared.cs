using System;
using System.IO;

using DalbeTro.Services.ApplicationInsights;
using FenraVel.Contracts.Services.DeviceInfo;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace DalbeTro.Services
{
    /// <summary>
    /// Sets up the shared TelemetryClient before any ApplicationInsightsTelemetryService is built:
    /// items go through the channel that keeps them in a local database until they are sent.
    /// </summary>
    public static class AnalyticsConfigurationShared
    {
        private const string EnvelopeDbFileName = "offline_envelopes.db";

        /// <summary>
        /// The crash-reporting key is for a service this build does not include, so it is not used.
        /// </summary>
        public static void Initialize(IDeviceInfoService deviceInfoService, string appInsightsKey, string sentryDsn)
        {
            if (ApplicationInsightsTelemetryService.TelemetryClient != null)
            {
                return;
            }

            var configuration = new TelemetryConfiguration { InstrumentationKey = appInsightsKey };
            var telemetryClient = new TelemetryClient(configuration);

            // The app's no_backup folder, beside the files folder (the process's home): deleting the
            // profile's data removes the whole files folder while this store stays open.
            var dataDir = Path.Combine(Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.Personal)), "no_backup");
            Directory.CreateDirectory(dataDir);

            configuration.TelemetryChannel = new ReflectionEnvelopeTelemetryChannel(null, deviceInfoService, telemetryClient, Path.Combine(dataDir, EnvelopeDbFileName));

            ApplicationInsightsTelemetryService.TelemetryClient = telemetryClient;
        }
    }
}
