/*
 * Builds the Funq container that supplies Android implementations of shared service contracts, in
 * two stages. The constructor marks the OS as Android and registers services that need only the
 * application context. ConfigureContainerForApp later adds the device info service, the
 * activity-bound services and authentication, then sets display and auth constants. Registrations
 * are lazy factories, so any service a factory resolves only has to exist when that factory first
 * runs, and most registrations are reused within the container hierarchy. Data store registration
 * is handed to a CommonBootStrapper that must be set first, and InitializeServices starts
 * notification setup in the background.
 */
using System;
using System.Collections.Generic;
using Funq;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Notification;
using FenraVel.Contracts.Services.DeviceInfo;
using FenraVel.Contracts.Services.Dispatcher;
using DalbeTro.Android.Services;
using DalbeTro.Android.Services.Data;
using FenraVel.DataServiceClient.Contracts;
using DalbeTro.XDataService;
using FenraVel.Contracts.Services.Marketplace;
using FenraVel.Contracts.Services.Email;
using Android.Telephony;
using DalbeTro.Common;
using Android.Gms.Ads;
using Android.Content;
using DalbeTro.Android.Services.Android;
using Android.Net;
using Xamarin.Forms;
using DalbeTro.Android.Models;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services.Authentication;
using FenraVel.Common.PCL.Contracts.Services.Authentication;
using FenraVel.Common.PCL.Contracts.Services.LongRunningTask;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Common.PCL.Contracts.Services.LocaleService;
using FenraVel.Common.PCL.Contracts.Services.LocaleDateTime;
using FenraVel.Common.Services;
using FenraVel.Common.PCL.Common.Services.Store;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.ViewModels.Settings.StartUp;
using FenraVel.Common.PCL.Contracts.Services.Notification;

namespace DalbeTro.Android
{
    //*********************************
    //AndroidBootstrapper handles the Android specific initialisation of the app
    //*********************************
    public class AndroidBootStrapper  : IContainerLocator
    {
        private readonly global::Android.Content.Context _applicationContext;
        private readonly Func<MainActivity> _mainActivityFunc;
        /// <summary>
        /// Stays null until SetCommonBootStrapperReference runs; RegisterDataStores and
        /// RegisterDemoDataStores call through it without a check.
        /// </summary>
        private CommonBootStrapper _commonBootStrapper = null;
        public Container Container { get; private set; }
        

        /// <summary>
        /// One instance created with the bootstrapper: the ISerializer registration returns it, and
        /// FileStoreService and SyncService receive it directly, so they all share it.
        /// </summary>
        private readonly ISerializer _serializer = new SerializerService();


        public AndroidBootStrapper(global::Android.Content.Context applicationContext, Func<MainActivity> mainActivityFunc) {
            FenraVel.Common.Services.GlobalSettings.OS = FenraVel.Models.Enums.Setting.OSEnum.Android;

            _applicationContext = applicationContext;
            _mainActivityFunc = mainActivityFunc;
            // With DefaultReuse None, a registration without ReusedWithin builds a new instance on
            // every Resolve; the others opt into Hierarchy reuse, which means one instance per
            // container and its children.
            this.Container = new Container { DefaultReuse = ReuseScope.None };
            this.InitCommonConfiguration();
        }

        /// <summary>
        /// Second stage, called after construction once a device info service exists;
        /// SetupConstants invokes the main activity Func, so the activity must be available by
        /// then.
        /// </summary>
        public void ConfigureContainerForApp(IDeviceInfoService deviceInfoService) {
            this.InitAppConfiguration(deviceInfoService);
            this.SetupConstants();
        }

        private void InitCommonConfiguration() {
            this.Container.Register<ILocaleService>(c => new LocaleService()).ReusedWithin(ReuseScope.Hierarchy);
            this.Container.Register<ILocaleDateTimeService>(c => new LocaleDateTimeService(this._applicationContext)).ReusedWithin(ReuseScope.Hierarchy);
            this.Container.Register<FenraVel.Common.PCL.Contracts.Services.Analytics.IFirebaseAnalyticsService>(c => new Services.Android.FirebaseAnalyticsService(this._applicationContext)).ReusedWithin(ReuseScope.Hierarchy);
            // The IAnalytics lookup happens inside the factory, at the first resolve of
            // IStoreAttributionService, so IAnalytics only needs to be registered by that time.
            this.Container.Register<FenraVel.Common.PCL.Contracts.Services.Analytics.IStoreAttributionService>(c => new StoreAttributionService(this.Container.Resolve<FenraVel.Common.PCL.Contracts.Services.Analytics.IAnalytics>(), this._mainActivityFunc)).ReusedWithin(ReuseScope.Hierarchy);



            this.Container.Register<ISerializer>(c => _serializer).ReusedWithin(ReuseScope.Hierarchy);
            this.Container.Register<IFileStore>(c => new FileStoreService(_serializer)).ReusedWithin(ReuseScope.Hierarchy);
            this.Container.Register<IImageFileStore>(c => new ImageFileStoreService()).ReusedWithin(ReuseScope.Hierarchy);
            this.RegisterDeviceNotificationService();
            this.Container.Register<IPlatformUpdateManager>(c => new AndroidUpdateManager()).ReusedWithin(ReuseScope.Hierarchy);
        }

        public void RegisterDeviceNotificationService() {
            // Scheduled notifications are kept in a store built on the registered IFileStore,
            // which in turn shares the single serializer.
            this.Container.Register<IEntityStore<ScheduledNotification>>(c => new GlobalEntityStore<ScheduledNotification>(this.Container.Resolve<IFileStore>())).ReusedWithin(ReuseScope.Hierarchy);
            // The factory resolves five dependencies, including IDispatcherService and
            // IAppDependencyHelper, which this class does not register; they must be in the
            // container before the first resolve of IDeviceNotificationService.
            this.Container.Register<IDeviceNotificationService>(c => new DeviceNotificationService(this._applicationContext, this.Container.Resolve<IDispatcherService>(), this.Container.Resolve<IEntityStore<ScheduledNotification>>(), this.Container.Resolve<ISerializer>(), this.Container.Resolve<FenraVel.Common.PCL.Common.Services.Event.Contracts.IAppDependencyHelper>())).ReusedWithin(ReuseScope.Hierarchy);
        }

        private void InitAppConfiguration(IDeviceInfoService deviceInfoService) {
            // The instance passed in is returned on every resolve instead of being created by the
            // container.
            this.Container.Register<IDeviceInfoService>(c => deviceInfoService).ReusedWithin(ReuseScope.Hierarchy);
            this.Container.Register<ICommunicationService>(c => new CommunicationService(this._mainActivityFunc)).ReusedWithin(ReuseScope.Hierarchy);
            this.Container.Register<IMarketplaceService>(c => new MarketplaceService2(this._mainActivityFunc, this._applicationContext)).ReusedWithin(ReuseScope.Hierarchy);
            this.Container.Register<ILongRunningTaskService>(c => new LongRunningTaskService(this._applicationContext)).ReusedWithin(ReuseScope.Hierarchy);
            // No ReusedWithin here, so each resolve gets a fresh service.
            this.Container.Register<IInProcessIndicatorService>(c => new InProcessIndicatorService(this.Container.Resolve<ISerializer>()));
            this.Container.Register<IRegistrationService>(c => new RegService(this.Container.Resolve<ISerializer>())).ReusedWithin(ReuseScope.Hierarchy);
            this.Container.Register<ISyncService>(c => new SyncService(this._serializer)).ReusedWithin(ReuseScope.Hierarchy);
            this.Container.Register<IPushNotificationRegistrationService>(c => new NotificationConfigService(this._mainActivityFunc)).ReusedWithin(ReuseScope.Hierarchy);
            this.Container.Register<IDevicePermissionService>(c => new DevicePermissionService(this._mainActivityFunc)).ReusedWithin(ReuseScope.Hierarchy);
            
            Container.Register<IAuthenticationService>(c => CreateAuthenticationService()).ReusedWithin(ReuseScope.Hierarchy);
        }

        private AuthenticationService CreateAuthenticationService()
        {
            // Providers are added Facebook first, then Google, and AuthenticationService receives
            // them in that order.
            var authProviders = new List<IAuthProvider>();

            authProviders.Add(new Services.Authentication.FacebookAuthProvider(_mainActivityFunc));
            authProviders.Add(new Services.Authentication.GoogleAuthProvider(_applicationContext, _mainActivityFunc));

            return new AuthenticationService(authProviders);
        }

        public void InitializeServices() {
            // The as cast yields null if a different implementation is registered under the
            // interface, and then no initialisation starts.
            var deviceNotificationService = this.Container.Resolve<IDeviceNotificationService>() as DeviceNotificationService;
            if (deviceNotificationService != null)
            {
                // Started without awaiting so the caller returns at once; the discarded task is
                // never observed, which is why failures are caught inside.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await deviceNotificationService.Init(isDeviceBooting: false).ConfigureAwait(false);
                    }
                    catch (Exception e) //Just log and not crash
                    {
                        // The null-conditional skips tracking when Analytics is not set, and in
                        // that case the error goes unrecorded.
                        FenraVel.Common.Services.GlobalServices.Analytics?.TrackError(e, "InitializeServices", "Background Task", true);
                    }
                });
            }
        }

        public void Dispose() {

        }

        /// <summary>
        /// Precondition: SetCommonBootStrapperReference has already been called.
        /// </summary>
        public void RegisterDataStores() {
            this._commonBootStrapper.RegisterDataStores();
        }

        public void RegisterDemoDataStores() {
            this._commonBootStrapper.RegisterDemoDataStores();
        }

        public void SetCommonBootStrapperReference(CommonBootStrapper commonBootStrapper) {
            this._commonBootStrapper = commonBootStrapper;
        }

        private void SetupConstants() {
            //In our Android code, if we need access to the mainActivity, we use a Func as a lazy loader, the main activity is not always guaranteed to be up and running when this bootstrapper loads.
            this.ConfigureAcsAuthConstants();

            using (var editText = new global::Android.Widget.EditText(this._mainActivityFunc.Invoke())) { //The using disposes the native view once its measurements have been read
                var density = this._applicationContext.Resources.DisplayMetrics.Density;
                // Curvature is scaled by density relative to 3 and then floored. A base of 10 at
                // density 2.0 gives floor(6.67) = 6, while density 3.0 leaves it at 10.
                DalbeTro.Common.Constants.MenuItemCurvature = Math.Floor(DalbeTro.Common.Constants.MenuItemCurvature * (density / 3.0f));
                // Runs only when the native EditText has no left padding. Its bottom padding is
                // converted from pixels to density units and negated, so 24 px at density 2.0
                // gives a label padding of (4, -12).
                if (editText.PaddingLeft == 0) {
                    var pBottom = (editText.PaddingBottom / density);
                    DalbeTro.Common.Constants.SetLabelPadding(4.0f, (float)Math.Floor(-pBottom));
                }
            }

            //List of Welcome and GettingStarted Video YouTube URLs
            GlobalConstants.YoutubeLinks.Welcome = "https://youtu.be/4YGiBHiG-Rs";
            GlobalConstants.YoutubeLinks.GettingStarted = "https://youtu.be/forXVLaK3vA";
        }


        private void ConfigureAcsAuthConstants() //We use different URLS that can be intercepted in Android manifest by different APKs.
        {
            // The installed app label decides the reply host and the deep-link app type, so each
            // build variant with its own label gets its own values.
            var appName = this._applicationContext.PackageManager.GetApplicationLabel(this._applicationContext.ApplicationInfo);
            var replyHost = "api-test.example";
            var appName2 = string.Empty;

            // A label that matches no case keeps the test host and an empty app type; "PL QA"
            // gives "Android-QA" with the test host.
            switch (appName) {
                case "PL Dev":
                    appName2 = "Android-Dev";
                    break;
                case "PL CI":
                    appName2 = "Android-CI";
                    break;
                case "PL QA":
                    appName2 = "Android-QA";
                    break;
                // Only the "DalbeTro" label switches to the production reply host.
                case "DalbeTro":
                    replyHost = "api.example";
                    appName2 = "Android";
                    break;
            }

            // Both constants are written after the switch, so every label, matched or not, sets
            // them.
            DalbeTro.Common.Constants.ReplyUrlHostName = replyHost;
            DalbeTro.Common.Constants.AppTypeForAuthenticationDeepLink = appName2;
        }
    }
}
