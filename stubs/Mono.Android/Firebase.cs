// Stand-in for Firebase Analytics and Firebase Messaging: events are kept in memory, nothing is sent;
// the messaging token is made on the device, and the host hands messages to a FirebaseMessagingService.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly Lazy<FirebaseAnalytics> Instance = new Lazy<FirebaseAnalytics>(() => new FirebaseAnalytics());
        readonly List<LoggedEvent> _events = new List<LoggedEvent>();

        FirebaseAnalytics() { }

        public static FirebaseAnalytics GetInstance(Context context) => Instance.Value;

        public string UserId { get; private set; }

        /// <summary>The events logged, oldest first.</summary>
        public IReadOnlyList<LoggedEvent> Events
        {
            get { lock (_events) return _events.ToArray(); }
        }

        public void LogEvent(string name, Bundle parameters)
        {
            lock (_events) _events.Add(new LoggedEvent(name, parameters == null ? null : new Bundle(parameters), DateTimeOffset.UtcNow));
        }

        public void SetUserId(string id) => UserId = id;

        public sealed class LoggedEvent
        {
            internal LoggedEvent(string name, Bundle parameters, DateTimeOffset loggedAt) { Name = name; Parameters = parameters; LoggedAt = loggedAt; }
            public string Name { get; }
            public Bundle Parameters { get; }
            public DateTimeOffset LoggedAt { get; }
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        static readonly Lazy<FirebaseMessaging> Default = new Lazy<FirebaseMessaging>(() => new FirebaseMessaging());
        readonly string _token = Guid.NewGuid().ToString("N");

        FirebaseMessaging() { }

        public static FirebaseMessaging Instance => Default.Value;

        /// <summary>This installation's registration token.</summary>
        public Android.Gms.Tasks.Task GetToken() => Android.Gms.Tasks.Task.FromResult(new TokenString(_token));

        sealed class TokenString : Java.Lang.Object
        {
            readonly string _value;
            public TokenString(string value) { _value = value; }
            public override string ToString() => _value;
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = new Dictionary<string, string>(data ?? new Dictionary<string, string>()); }
        public IDictionary<string, string> Data { get; }
    }

    /// <summary>Receives push messages; the host calls OnMessageReceived on an instance to deliver one.</summary>
    public class FirebaseMessagingService : Service
    {
        public FirebaseMessagingService() { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
    }
}
