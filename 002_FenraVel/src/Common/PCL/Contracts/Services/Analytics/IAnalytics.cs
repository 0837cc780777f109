/*
 * Analytics sink for events, onboarding steps, page views, sync and known errors, and attribution;
 * the optional property dictionaries default to null.
 */
using System;
using System.Collections.Generic;

namespace FenraVel.Common.PCL.Contracts.Services.Analytics
{
    public interface IAnalytics
    {
        string InstallId { get; }
        void TrackEvent(string eventName, string detail, Dictionary<string, string> properties=null);
        void TrackEventDuringOnboarding(string detail, Dictionary<string, string> properties = null);
        void TrackSyncingErrorEvent(string region, Exception exception,Dictionary<string,string> properties = null);
        void TrackKnownErrorEvent(string region, Exception exception, Dictionary<string, string> properties = null);
        void TrackPageNavigation(string pageName);
        /// <summary>
        /// isWarning defaults to true in both TrackError overloads, so an error is logged as a
        /// warning unless the caller passes false.
        /// </summary>
        void TrackError(Exception exception, string key, string value, bool isWarning = true);
        void TrackError(Exception exception, Dictionary<string, string> extraData, bool isWarning = true);
        /// <summary>
        /// Unlike the other tracking calls, the detail dictionary here has no default and must be
        /// passed.
        /// </summary>
        void TrackAttributionMethod(string attributionMethod, Dictionary<string, string> detail);
        void Flush(bool isCalledFromOnStart);
    }
}
