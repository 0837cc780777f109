using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using DalbeTro.Android.Services;
using DalbeTro.Android.Services.Android;
using DalbeTro.Services.ApplicationInsights;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Contracts.Services.Dispatcher;
using FenraVel.Contracts.Services.Notification;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DalbeTro.Android
{
    /// <summary>
    /// The app's one activity and its start: builds the Android container, the shared
    /// bootstrapper and the Forms app, and passes activity results, permission results, tapped
    /// notifications and invite links on to the app.
    /// </summary>
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>The invite a family-sharing link carries, as a serialized LinkInvite.</summary>
        private const string InviteLinkParameter = "Invite";

        /// <summary>The activity on screen; services that need an activity reach it through here.</summary>
        public static MainActivity Current { get; private set; }

        public static AppOpenAdManager AppOpenAdManager { get; private set; }

        private AndroidBootStrapper _androidBootStrapper;
        private bool _isAppLoaded;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Current = this;
            base.OnCreate(savedInstanceState);

            Forms.Init(this, savedInstanceState);

            Func<MainActivity> mainActivityFunc = () => Current;
            _androidBootStrapper = new AndroidBootStrapper(ApplicationContext, mainActivityFunc);

            var deviceInfoService = new DeviceInfoService(ApplicationContext, mainActivityFunc);
            AnalyticsConfiguration.Initialize(deviceInfoService);
            RegisterActivityServices(deviceInfoService, mainActivityFunc);
            _androidBootStrapper.ConfigureContainerForApp(deviceInfoService);

            // The app builds the shared bootstrapper (common services and data stores) and then
            // its view model locator, which resolves them.
            var app = new App(_androidBootStrapper);
            _androidBootStrapper.SetCommonBootStrapperReference(App.CommonBootStrapper);
            _androidBootStrapper.InitializeServices();

            // One manager for the process: an activity created again (rotation, a tapped
            // notification) keeps it rather than registering its callbacks twice.
            if (AppOpenAdManager == null)
            {
                AppOpenAdManager = new AppOpenAdManager(Application, mainActivityFunc);
            }

            LoadApplication(app);
            _isAppLoaded = true;

            ProcessIntent(Intent);
        }

        /// <summary>
        /// The services the shared code resolves that need this activity or the app's main thread.
        /// </summary>
        private void RegisterActivityServices(DeviceInfoService deviceInfoService, Func<MainActivity> mainActivityFunc)
        {
            var container = _androidBootStrapper.Container;
            var telemetryService = new ApplicationInsightsTelemetryService(deviceInfoService);

            container.Register<IDispatcherService>(c => new DispatcherService()).ReusedWithin(Funq.ReuseScope.Hierarchy);
            container.Register<IAnalytics>(c => new DalbeTro.Services.AnalyticsService(c.Resolve<IFirebaseAnalyticsService>(), telemetryService)).ReusedWithin(Funq.ReuseScope.Hierarchy);
            container.Register<INotificationService>(c => new NotificationService(mainActivityFunc)).ReusedWithin(Funq.ReuseScope.Hierarchy);
            container.Register<INotificationConfigService>(c => new NotificationConfigService(mainActivityFunc)).ReusedWithin(Funq.ReuseScope.Hierarchy);
        }

        protected override void OnResume()
        {
            Current = this;
            base.OnResume();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            Intent = intent;
            ProcessIntent(intent);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            Messenger.Default.Send(new OnActivityResultCompleteMessage(requestCode, resultCode, data));
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Messenger.Default.Send(new OnRequestPermissionsResultMessage(requestCode, permissions, grantResults));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (Current == this)
            {
                Current = null;
            }
        }

        /// <summary>
        /// A tapped notification shows its reminder in full; a family-sharing link hands its
        /// invite to the start flow and the main view model.
        /// </summary>
        private void ProcessIntent(Intent intent)
        {
            if (intent == null || !_isAppLoaded)
                return;

            var caption = intent.GetStringExtra(DeviceNotificationService.CaptionKey);
            var message = intent.GetStringExtra(DeviceNotificationService.MessageKey);
            if (!string.IsNullOrEmpty(caption) || !string.IsNullOrEmpty(message))
            {
                _androidBootStrapper.Container.Resolve<INotificationService>().DisplayMessage(message, caption);
            }

            var linkInvite = ReadLinkInvite(intent.Data?.ToString());
            if (linkInvite != null)
            {
                // The welcome flow shows the invite kept on the locator; a main page already up
                // takes it from the message.
                App.Locator.LinkInvite = linkInvite;
                Messenger.Default.Send(new LinkInviteReceivedMessage(linkInvite));
            }
        }

        private LinkInvite ReadLinkInvite(string link)
        {
            if (string.IsNullOrEmpty(link) || !System.Uri.TryCreate(link, UriKind.Absolute, out var uri))
                return null;

            foreach (var parameter in uri.Query.TrimStart('?').Split('&'))
            {
                var parts = parameter.Split(new[] { '=' }, 2);
                if (parts.Length == 2 && System.Uri.UnescapeDataString(parts[0]) == InviteLinkParameter)
                {
                    var serializer = _androidBootStrapper.Container.Resolve<ISerializer>();
                    return serializer.Deserialize<LinkInvite>(System.Uri.UnescapeDataString(parts[1]));
                }
            }

            return null;
        }
    }
}
