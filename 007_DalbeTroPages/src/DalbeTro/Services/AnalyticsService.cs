/*
 * Forwards app analytics to two sinks: events go to both the Firebase and Application Insights
 * services, and exceptions go only to the telemetry service. Each named helper picks an event name
 * from GlobalConstants.AnalyticEvents and routes through TrackEvent or TrackError. Region errors
 * call both, so one failure yields an event and an exception record. Keys are only ever added to
 * copies of the caller's dictionaries.
 */
using System;
using System.Collections.Generic;

using DalbeTro.Services.ApplicationInsights;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.Services;

namespace DalbeTro.Services
{
    /// <summary>
    /// Sends every event to both Firebase and Application Insights; errors go to Application
    /// Insights only. The detail travels as the "Detail" property.
    /// </summary>
    public class AnalyticsService : IAnalytics
    {
        private const string DetailKey = "Detail";
        private const string RegionKey = "Region";

        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        private readonly IApplicationInsightsTelemetryService _telemetryService;

        public AnalyticsService(IFirebaseAnalyticsService firebaseAnalyticsService, IApplicationInsightsTelemetryService telemetryService)
        {
            _firebaseAnalyticsService = firebaseAnalyticsService;
            _telemetryService = telemetryService;
        }

        /// <summary>
        /// The install's own id, made on first start.
        /// </summary>
        public string InstallId => GlobalSettings.AppSettings?.DeviceInfo?.InstanceId;

        public void TrackEvent(string eventName, string detail, Dictionary<string, string> properties = null)
        {
            // The dictionary is copied so that adding Detail never alters the caller's instance; a
            // null argument gives an empty set.
            var eventProperties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);

            // A null detail leaves any Detail key the caller passed in place; a non-null detail
            // overwrites it.
            if (detail != null)
            {
                eventProperties[DetailKey] = detail;
            }

            // Both sinks receive the same dictionary instance.
            _firebaseAnalyticsService.LogEvent(eventName, eventProperties);
            _telemetryService.TrackEvent(eventName, eventProperties);
        }

        public void TrackEventDuringOnboarding(string detail, Dictionary<string, string> properties = null)
        {
            TrackEvent(GlobalConstants.AnalyticEvents.OnBoarding, detail, properties);
        }

        public void TrackSyncingErrorEvent(string region, Exception exception, Dictionary<string, string> properties = null)
        {
            TrackRegionError(GlobalConstants.AnalyticEvents.ErrorSyncing, region, exception, properties);
        }

        public void TrackKnownErrorEvent(string region, Exception exception, Dictionary<string, string> properties = null)
        {
            TrackRegionError(GlobalConstants.AnalyticEvents.ErrorKnown, region, exception, properties);
        }

        public void TrackPageNavigation(string pageName)
        {
            TrackEvent(GlobalConstants.AnalyticEvents.PageNavigation, pageName);
        }

        public void TrackError(Exception exception, string key, string value, bool isWarning = true)
        {
            // A null key becomes the empty string because Dictionary rejects null keys; the value
            // may be null.
            TrackError(exception, new Dictionary<string, string> { { key ?? string.Empty, value } }, isWarning);
        }

        public void TrackError(Exception exception, Dictionary<string, string> extraData, bool isWarning = true)
        {
            _telemetryService.TrackException(exception, extraData, isWarning);
        }

        public void TrackAttributionMethod(string attributionMethod, Dictionary<string, string> detail)
        {
            TrackEvent(GlobalConstants.AnalyticEvents.Attribution, attributionMethod, detail);
        }

        /// <summary>
        /// Only the telemetry service is flushed, whatever the argument.
        /// </summary>
        public void Flush(bool isCalledFromOnStart)
        {
            _telemetryService.Flush();
        }

        private void TrackRegionError(string eventName, string region, Exception exception, Dictionary<string, string> properties)
        {
            var errorProperties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
            // Region overwrites any Region key the caller passed.
            errorProperties[RegionKey] = region;

            // The event carries the region as its Detail, together with the caller's own
            // properties. Only the exception record, sent as a warning, gets the copy that
            // includes Region.
            TrackEvent(eventName, region, properties);
            TrackError(exception, errorProperties, true);
        }
    }
}
