using System;
using System.Collections.Generic;

namespace DalbeTro.Services.ApplicationInsights
{
    /// <summary>
    /// Sends events and exceptions, with the device context added, to Application Insights.
    /// </summary>
    public interface IApplicationInsightsTelemetryService
    {
        void TrackEvent(string eventName, Dictionary<string, string> properties);

        void TrackException(Exception exception, Dictionary<string, string> properties, bool isWarning);

        void Flush();
    }
}
