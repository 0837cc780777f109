/*
 * Restores scheduled notifications after the device boots. If the app's container has not been
 * built, it builds one through the Android bootstrapper and view model locator, using services
 * registered for boot. It then keeps the broadcast alive with GoAsync and waits on a background
 * task until startup data is prepared. Finally it initialises a notification service built on the
 * scheduled-notification store.
 */
#nullable enable
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using GalaSoft.MvvmLight.Ioc;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.DeviceInfo;
using FenraVel.Contracts.Services.Dispatcher;
using FenraVel.ViewModels;
using DalbeTro.Android.Models;
using DalbeTro.Services.ApplicationInsights;
using DalbeTro.Services.Data.ApplicationSettings;
using Container = Funq.Container;


namespace DalbeTro.Android.Services.Android
{
    [BroadcastReceiver(Exported = true)]
    [IntentFilter(new[] { Intent.ActionBootCompleted })]
    public class BootReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Runs dispatched actions inline on the calling thread. It is registered in the
            // container and also handed to the notification service below.
            var dispatcher = new BootDispatcherService();

            // Resolve ContainerLocator
            IContainerLocator containerLocator = ViewModelLocator.ContainerLocator;

            Context applicationContext = context.ApplicationContext;

            // This is null when nothing in this process has built the view model locator yet.
            if (containerLocator == null)
            {
                var deviceInfoService = new DeviceInfoService(applicationContext, () => MainActivity.Current);
                AnalyticsConfiguration.Initialize(deviceInfoService);
                var telemetryService = new ApplicationInsightsTelemetryService(deviceInfoService);

                var bootStrapper = new AndroidBootStrapper(applicationContext, () => MainActivity.Current);

                // Registered before the ViewModelLocator is built from this bootstrapper. Each
                // registration is reused within the container hierarchy.
                bootStrapper.Container.Register<IDispatcherService>(c => dispatcher).ReusedWithin(Funq.ReuseScope.Hierarchy);
                bootStrapper.Container.Register<FenraVel.Common.PCL.Contracts.Services.Analytics.IAnalytics>(c => new DalbeTro.Services.AnalyticsService(bootStrapper.Container.Resolve<FenraVel.Common.PCL.Contracts.Services.Analytics.IFirebaseAnalyticsService>(), telemetryService)).ReusedWithin(Funq.ReuseScope.Hierarchy);
                bootStrapper.Container.Register<IDeviceInfoService>(c => new DeviceInfoService(applicationContext, () => MainActivity.Current)).ReusedWithin(Funq.ReuseScope.Hierarchy);

                // Resolved first because the settings store factory captures it.
                var fileStore = bootStrapper.Container.Resolve<FenraVel.Common.PCL.Contracts.Services.FileStore.IFileStore>();
                bootStrapper.Container.Register<FenraVel.Contracts.Services.Stores.ApplicationSettings.IApplicationSettingsStore>(c => new ApplicationSettingsStore(fileStore)).ReusedWithin(Funq.ReuseScope.Hierarchy);

                var viewModelLocator = new ViewModelLocator(bootStrapper, isCalledFromBootReceiver: true);
                viewModelLocator.PostInit(isCalledFromBootReceiver: true);

                containerLocator = ViewModelLocator.ContainerLocator;
            }

            // GoAsync keeps the broadcast pending after OnReceive returns, until Finish is called
            // in the task below.
            PendingResult pendingResult = GoAsync();

            // The polling and initialisation run off the receiver's main-thread callback so they
            // do not block it.
            var task = Task.Run(async () =>
            {
                // Polls every 10 ms until the startup data flag is set.
                while (!FenraVel.Common.Services.GlobalSettings.AppSettings.IsStartUpDataPrepped)
                {
                    await Task.Delay(10).ConfigureAwait(false);
                }

                var notificationService = new DeviceNotificationService(applicationContext,
                                                                        dispatcher,
                                                                        containerLocator.Container.Resolve<FenraVel.Common.PCL.Contracts.Services.Stores.IEntityStore<ScheduledNotification>>(),
                                                                        containerLocator.Container.Resolve<FenraVel.Common.PCL.Contracts.Services.Serializer.ISerializer>(),
                                                                        containerLocator.Container.Resolve<FenraVel.Common.PCL.Common.Services.Event.Contracts.IAppDependencyHelper>());

                await notificationService.Init(true);

                pendingResult?.Finish();
            });
        }
    }
}
