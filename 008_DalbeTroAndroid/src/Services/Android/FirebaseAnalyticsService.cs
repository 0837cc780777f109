/*
 * Sends analytics events and a user id to Firebase Analytics on Android, getting the Firebase
 * instance for the stored context on every call. Both shorter LogEvent overloads pass their data
 * to the dictionary overload. That overload copies the string pairs into a Bundle, or logs with no
 * bundle when the dictionary is null.
 */
using System.Collections.Generic;
using Android.Content;
using Firebase.Analytics;
using FenraVel.Common.PCL.Contracts.Services.Analytics;

namespace DalbeTro.Android.Services.Android
{
    public class FirebaseAnalyticsService : IFirebaseAnalyticsService
    {
        private readonly Context _context;
        public FirebaseAnalyticsService (Context context)
        {
            _context = context;
        }
        public void LogEvent(string eventId)
        {
            // A null dictionary makes the main overload log the event with no parameters.
            LogEvent(eventId, null);
        }
        public void LogEvent(string eventId, string paramName, string value)
        {
            // Wraps the single name and value pair as a one-entry dictionary.
            LogEvent(eventId, new Dictionary<string, string>{{paramName, value}});
        }
        public void SetUserId(string userId)
        {
            FirebaseAnalytics.GetInstance(_context).SetUserId(userId);
        }

        public void LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            var firebaseAnalytics = FirebaseAnalytics.GetInstance(_context);

            if (parameters is null)
            {
                firebaseAnalytics.LogEvent(eventId, null);
                return;
            }

            // global:: is needed because a bare Android.OS would resolve inside DalbeTro.Android.
            var bundle = new global::Android.OS.Bundle();
            // Every value is stored as a string entry under its parameter name.
            foreach (var parameter in parameters)
            {
                bundle.PutString(parameter.Key, parameter.Value);
            }
            firebaseAnalytics.LogEvent(eventId, bundle);
        }
    }
}
