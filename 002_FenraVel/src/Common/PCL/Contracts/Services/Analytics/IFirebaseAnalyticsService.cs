/*
 * Event logging to Firebase Analytics with no parameters, one named parameter, or a parameter map,
 * plus setting the user id.
 */
using System.Collections.Generic;

namespace FenraVel.Common.PCL.Contracts.Services.Analytics
{

    public interface IFirebaseAnalyticsService
    {
        void LogEvent(string eventId);

        void LogEvent(string eventId, string paramName, string value);

        void LogEvent(string eventId, IDictionary<string, string> parameters);

        void SetUserId(string userId);
    }
}
