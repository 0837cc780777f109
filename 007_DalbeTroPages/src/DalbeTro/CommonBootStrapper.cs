/*
 * Fills the platform's Funq container in a fixed order. The constructor first writes icon and
 * image resource names into GlobalConstants, then registers the shared services, then the
 * file-backed stores. Each registration is a factory that runs only when it is first resolved.
 * This lets a service name a store registered after it, and IFileStore, ISerializer, IAnalytics
 * and the like need only be in the container by that first resolve. RegisterDemoDataStores
 * registers in-memory stores under the same service types and factory shapes, so later resolves
 * get those instead. The activity event helpers are built once into a factory that falls back to a
 * default helper.
 */
using System;
using System.Collections.Generic;

using DalbeTro.Services;
using DalbeTro.Services.Data;
using DalbeTro.Services.Data.Activity;
using DalbeTro.Services.Data.ApplicationSettings;
using DalbeTro.Services.Data.InProcessActivity;
using DalbeTro.Services.Data.ReferenceData;
using FenraVel.Common.PCL.Common.Services;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Marketplace;
using FenraVel.Common.PCL.Common.Services.Security;
using FenraVel.Common.PCL.Common.Services.Store;
using FenraVel.Common.PCL.Common.Services.Store.Event;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.PCL.Contracts.Services.DeepLinking;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.PCL.Contracts.Services.MarketingNotification;
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Common.PCL.Contracts.Services.UpdateManager;
using FenraVel.Common.PCL.ViewModels.DemoStores;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.Service;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Common.PCL.ViewModels.Settings.Marketing;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models.InProcessActivity;
using FenraVel.Contracts.Models.ReferenceData;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.DeviceInfo;
using FenraVel.Contracts.Services.Marketplace;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Notification;
using FenraVel.Contracts.Services.Stores;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.Contracts;
using FenraVel.Models.BabyCare;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Event;
using FenraVel.Models.Health;
using FenraVel.Models.InProcessActivity;
using FenraVel.Models.MilkBank;
using FenraVel.Models.ReferenceData.String;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.DataStore;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Models.Setting.Marketplace;
using FenraVel.Models.Setting.MilkBank;
using FenraVel.ViewModels.DemoStores;
using FenraVel.ViewModels.Settings.StartUp;
using Funq;

namespace DalbeTro
{
    /// <summary>
    /// Registers the services and data stores every platform shares, in the container the platform
    /// bootstrapper built. Stores are registered in the shapes their callers resolve them: child
    /// activity stores with the ChildActivityStoreSettings naming the child or without (the selected
    /// child), family stores with the family id or without (the selected family), everything else
    /// without an argument. A store that takes an argument is built anew
    /// for each resolve; the others are built once. IAnalytics is the platform's to register, since
    /// only the platform holds the telemetry keys it is set up with (AnalyticsConfigurationShared).
    /// </summary>
    public class CommonBootStrapper
    {
        /// <summary>
        /// Icons and images are resources of this assembly (placeholders under Images/).
        /// </summary>
        private const string IconResourceRoot = "DalbeTro.Images.Icons.";

        /// <summary>
        /// Kept for the activity event helpers, each of which receives the locator when the helper
        /// factory is built.
        /// </summary>
        private readonly IContainerLocator _platformContainerLocator;

        /// <summary>
        /// The same container the platform locator holds, so what this class registers and what the
        /// platform registers resolve from one place.
        /// </summary>
        public Container Container { get; }

        public CommonBootStrapper(IContainerLocator platformContainerLocator)
        {
            _platformContainerLocator = platformContainerLocator;
            // Must be set before the registering calls below, because each of them writes into
            // this container.
            Container = platformContainerLocator.Container;

            // The paths come first; they are static values and depend on nothing in the container.
            AssignImagePaths();
            // The order of these two calls does not change what gets built, because each factory
            // resolves its dependencies only at first use. What matters is that both calls have
            // run before anything is resolved.
            RegisterCommonServices();

            // The locator reads the application settings and the purchase store as soon as it is
            // built, before any sign-in, so the stores are there from the start.
            RegisterDataStores();
        }

        /// <summary>
        /// The resource names the pages load icons and images from.
        /// </summary>
        private static void AssignImagePaths()
        {
            // Each name is the root plus the image's folder path written with dots. For example,
            // IconResourceRoot + "Common.Notes.png" gives
            // "DalbeTro.Images.Icons.Common.Notes.png". Moving or renaming an image file means
            // changing its string here.
            GlobalConstants.IconPaths.Notes = IconResourceRoot + "Common.Notes.png";
            GlobalConstants.IconPaths.NotesLight = IconResourceRoot + "Common.NotesLight.png";
            GlobalConstants.IconPaths.Favorites = IconResourceRoot + "Common.Favorites.png";
            GlobalConstants.IconPaths.AlarmClock = IconResourceRoot + "Common.AlarmClock.png";
            GlobalConstants.IconPaths.PopupCloseButton = IconResourceRoot + "Common.PopupCloseButton.png";
            GlobalConstants.IconPaths.PopupCloseButtonGrey = IconResourceRoot + "Common.PopupCloseButtonGrey.png";
            GlobalConstants.IconPaths.Info = IconResourceRoot + "Common.Info.png";
            GlobalConstants.IconPaths.Authentication.Facebook = IconResourceRoot + "Authentication.Facebook.png";
            GlobalConstants.IconPaths.Authentication.Google = IconResourceRoot + "Authentication.Google.png";
            GlobalConstants.IconPaths.Authentication.Apple = IconResourceRoot + "Authentication.Apple.png";
            GlobalConstants.IconPaths.BabyCare.AllBabyCare = IconResourceRoot + "BabyCare.AllBabyCare.png";
            GlobalConstants.IconPaths.BabyCare.BathTime = IconResourceRoot + "BabyCare.BathTime.png";
            GlobalConstants.IconPaths.BabyCare.Massage = IconResourceRoot + "BabyCare.Massage.png";
            GlobalConstants.IconPaths.BabyCare.NailClipping = IconResourceRoot + "BabyCare.NailClipping.png";
            GlobalConstants.IconPaths.BabyCare.Playtime = IconResourceRoot + "BabyCare.Playtime.png";
            GlobalConstants.IconPaths.BabyCare.OralCare = IconResourceRoot + "BabyCare.OralCare.png";
            GlobalConstants.IconPaths.BabyCare.Outdoor = IconResourceRoot + "BabyCare.Outdoor.png";
            GlobalConstants.IconPaths.BabyCare.Reading = IconResourceRoot + "BabyCare.Reading.png";
            GlobalConstants.IconPaths.DailyActivities.AllFeedings = IconResourceRoot + "DailyActivities.AllFeedings.png";
            GlobalConstants.IconPaths.DailyActivities.BottleFeeding = IconResourceRoot + "DailyActivities.BottleFeeding.png";
            GlobalConstants.IconPaths.DailyActivities.SolidFoodFeeding = IconResourceRoot + "DailyActivities.SolidFoodFeeding.png";
            GlobalConstants.IconPaths.DailyActivities.DiaperChange = IconResourceRoot + "DailyActivities.DiaperChange.png";
            GlobalConstants.IconPaths.DailyActivities.BreastFeeding = IconResourceRoot + "DailyActivities.BreastFeeding.png";
            GlobalConstants.IconPaths.DailyActivities.Pumping = IconResourceRoot + "DailyActivities.Pumping.png";
            GlobalConstants.IconPaths.DailyActivities.Sleeping = IconResourceRoot + "DailyActivities.Sleeping.png";
            GlobalConstants.IconPaths.DailyActivities.TummyTime = IconResourceRoot + "DailyActivities.TummyTime.png";
            GlobalConstants.IconPaths.DailyActivities.Crying = IconResourceRoot + "DailyActivities.Crying.png";
            GlobalConstants.IconPaths.Health.AllHealth = IconResourceRoot + "Health.AllHealth.png";
            GlobalConstants.IconPaths.Health.DoctorVisit = IconResourceRoot + "Health.DoctorVisit.png";
            GlobalConstants.IconPaths.Health.Illness = IconResourceRoot + "Health.Illness.png";
            GlobalConstants.IconPaths.Health.Allergy = IconResourceRoot + "Health.Allergy.png";
            GlobalConstants.IconPaths.Health.MedicineCabinet = IconResourceRoot + "Health.MedicineCabinet.png";
            GlobalConstants.IconPaths.Health.Condition = IconResourceRoot + "Health.Condition.png";
            GlobalConstants.IconPaths.Health.Thermometer = IconResourceRoot + "Health.Thermometer.png";
            GlobalConstants.IconPaths.Health.Medicine = IconResourceRoot + "Health.Medicine.png";
            GlobalConstants.IconPaths.Health.Milestone = IconResourceRoot + "Health.Milestone.png";
            GlobalConstants.IconPaths.Health.Supplement = IconResourceRoot + "Health.Supplement.png";
            GlobalConstants.IconPaths.Marketing.UpgradeToPro = IconResourceRoot + "Marketing.UpgradeToPro.png";
            GlobalConstants.IconPaths.Marketing.TrialExpired = IconResourceRoot + "Marketing.TrialExpired.png";
            GlobalConstants.IconPaths.Marketing.HandWithHeart = IconResourceRoot + "Marketing.HandWithHeart.png";
            GlobalConstants.IconPaths.Marketing.StorkWithBaby = IconResourceRoot + "Marketing.StorkWithBaby.png";
            GlobalConstants.IconPaths.Marketing.Feedback = IconResourceRoot + "Marketing.Feedback.png";
            GlobalConstants.IconPaths.Marketing.UpgradeLock = IconResourceRoot + "Marketing.UpgradeLock.png";
            GlobalConstants.IconPaths.Marketing.Award = IconResourceRoot + "Marketing.Award.png";
            GlobalConstants.IconPaths.Marketing.ThumbUpWithHeart = IconResourceRoot + "Marketing.ThumbUpWithHeart.png";
            GlobalConstants.IconPaths.Marketing.SmilingSun = IconResourceRoot + "Marketing.SmilingSun.png";
            GlobalConstants.IconPaths.Marketing.SmileyWithHeartsInColors = IconResourceRoot + "Marketing.SmileyWithHeartsInColors.png";
            GlobalConstants.IconPaths.Marketing.Faq = IconResourceRoot + "Marketing.Faq.png";
            GlobalConstants.IconPaths.Marketing.TapIndicator = IconResourceRoot + "Marketing.TapIndicator.png";
            GlobalConstants.IconPaths.Marketing.Blog = IconResourceRoot + "Marketing.Blog.png";
            GlobalConstants.IconPaths.Marketing.LiveEvent = IconResourceRoot + "Marketing.LiveEvent.png";
            GlobalConstants.IconPaths.Marketing.Logo = IconResourceRoot + "Marketing.Logo.png";
            GlobalConstants.IconPaths.Reporting.AllReporting = IconResourceRoot + "Reporting.AllReporting.png";
            GlobalConstants.IconPaths.Reporting.ActivitySummary = IconResourceRoot + "Reporting.ActivitySummary.png";
            GlobalConstants.IconPaths.Reporting.ActivityDetail = IconResourceRoot + "Reporting.ActivityDetail.png";
            GlobalConstants.IconPaths.Reporting.Growth = IconResourceRoot + "Reporting.Growth.png";
            GlobalConstants.IconPaths.Reporting.Vaccines = IconResourceRoot + "Reporting.Vaccines.png";
            GlobalConstants.IconPaths.Reporting.MilestoneReport = IconResourceRoot + "Reporting.MilestoneReport.png";
            GlobalConstants.IconPaths.Reporting.PediatricianReport = IconResourceRoot + "Reporting.PediatricianReport.png";
            GlobalConstants.IconPaths.Reporting.StatsAndTrends = IconResourceRoot + "Reporting.StatsAndTrends.png";
            GlobalConstants.IconPaths.Reporting.Export = IconResourceRoot + "Reporting.Export.png";
            GlobalConstants.IconPaths.Settings.Learn = IconResourceRoot + "Settings.Learn.png";
            GlobalConstants.IconPaths.Settings.MilkBank = IconResourceRoot + "Settings.MilkBank.png";
            GlobalConstants.IconPaths.Settings.ManageSharing = IconResourceRoot + "Settings.ManageSharing.png";
            GlobalConstants.IconPaths.Settings.EventReminder = IconResourceRoot + "Settings.EventReminder.png";
            GlobalConstants.IconPaths.Settings.EventReminderInactive = IconResourceRoot + "Settings.EventReminderInactive.png";
            GlobalConstants.IconPaths.Settings.EventReminderActive = IconResourceRoot + "Settings.EventReminderActive.png";
            GlobalConstants.IconPaths.TabIcons.Favorites = IconResourceRoot + "TabIcons.Favorites.png";

            // The logo is outside the icon folder, so its full resource name is written out
            // instead of being built from IconResourceRoot.
            GlobalConstants.Images.DalbeTroLogo = "DalbeTro.Images.DalbeTroLogo.png";
        }

        private void RegisterCommonServices()
        {
            // With Hierarchy reuse, the first resolve creates the instance, and every later
            // resolve, from this container or one derived from it, returns that same instance.
            Container.Register<INavigationService>(c => new NavigationService()).ReusedWithin(ReuseScope.Hierarchy);
            Container.Register<IPopupNotificationService>(c => new PopupNotificationService()).ReusedWithin(ReuseScope.Hierarchy);
            // IRegistrationService is taken from the container at first resolve; this class does
            // not register it.
            Container.Register<IRegistrationEngine>(c => new Registration(c.Resolve<IRegistrationService>())).ReusedWithin(ReuseScope.Hierarchy);
            // Depends on IEntityStore<PurchaseDetail>, which RegisterDataStores registers later in
            // the constructor. This works because the lambda runs only at resolve time, and the
            // store registration exists by then.
            Container.Register<IPurchaseLevelManager>(c => new PurchaseLevelManager(c.Resolve<IMarketplaceService>(), c.Resolve<IEntityStore<PurchaseDetail>>(), c.Resolve<IRegistrationEngine>())).ReusedWithin(ReuseScope.Hierarchy);
            Container.Register<ITrialService>(c => new TrialService()).ReusedWithin(ReuseScope.Hierarchy);
            // IAnalytics is resolved from the platform's registration, so this service cannot be
            // built until the platform has registered it.
            Container.Register<IMarketingNotificationService>(c => new MarketingNotificationService(c.Resolve<ISerializer>(), c.Resolve<IAppDependencyHelper>(), c.Resolve<IDeviceNotificationService>(), c.Resolve<IDevicePermissionService>(), c.Resolve<IAnalytics>())).ReusedWithin(ReuseScope.Hierarchy);
            Container.Register<ISecurityAccessService>(c => new SecurityAccessService(c.Resolve<IAppDependencyHelper>())).ReusedWithin(ReuseScope.Hierarchy);
            // The helper factory and all its helpers are built once, at the first resolve, using
            // the IAppDependencyHelper resolved at that moment.
            Container.Register<IActivityEventHelperFactory>(c => CreateActivityEventHelperFactory(c.Resolve<IAppDependencyHelper>())).ReusedWithin(ReuseScope.Hierarchy);
            // ReuseScope.None gives every resolve a new report service. The container itself is
            // passed in so the service can resolve what it needs.
            Container.Register<IReportDataService<ReportData>>(c => new ReportDataService<ReportData>(c)).ReusedWithin(ReuseScope.None);
            Container.Register<IReportDataService<PediatricianReportData>>(c => new ReportDataService<PediatricianReportData>(c)).ReusedWithin(ReuseScope.None);
            // UpdateManager wraps the platform's IPlatformUpdateManager, so the shared update
            // logic runs on platform code.
            Container.Register<IUpdateManager>(c => new UpdateManager(c.Resolve<IPlatformUpdateManager>())).ReusedWithin(ReuseScope.Hierarchy);
            Container.Register<IDeepLinkingService>(c => new DeepLinkingService(c.Resolve<ISerializer>())).ReusedWithin(ReuseScope.Hierarchy);
        }

        /// <summary>
        /// The default helper serves every activity that has no helper of its own.
        /// </summary>
        private IActivityEventHelperFactory CreateActivityEventHelperFactory(IAppDependencyHelper appDependencyHelper)
        {
            // Each custom helper gets the same locator and dependency helper as the default
            // helper.
            var customHelpers = new List<IActivityEventHelper>
            {
                new AllFeedingsActivityEventHelper(_platformContainerLocator, appDependencyHelper),
                new IllnessActivityEventHelper(_platformContainerLocator, appDependencyHelper),
                new PumpingActivityEventHelper(_platformContainerLocator, appDependencyHelper),
                new SleepingActivityEventHelper(_platformContainerLocator, appDependencyHelper),
                new SupplementActivityEventHelper(_platformContainerLocator, appDependencyHelper),
            };

            // The default helper is given ValidMenuItems.Unknown, and it serves every activity
            // that is not in the custom list above.
            return new ActivityEventHelperFactory(new DefaultActivityEventHelper(_platformContainerLocator, appDependencyHelper, ValidMenuItems.Unknown), customHelpers);
        }

        /// <summary>
        /// The stores that keep their data in files on the device.
        /// </summary>
        public void RegisterDataStores()
        {
            // The event settings store below is built on this store, so both work on the same
            // application settings.
            Container.Register<IApplicationSettingsStore>(c => new ApplicationSettingsStore(c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.Hierarchy);
            // Registered the same way in the demo, because it takes no file store.
            Container.Register<IGrowthPercentilesStore>(c => new GrowthPercentilesStore()).ReusedWithin(ReuseScope.Hierarchy);

            // Child activities
            RegisterChildActivityStore<BottleFeeding>();
            // Each call adds two registrations for its activity type: one that takes
            // ChildActivityStoreSettings and one that takes nothing. A new child activity type
            // needs a line here and another in RegisterDemoDataStores.
            RegisterChildActivityStore<BreastFeeding>();
            RegisterChildActivityStore<DiaperChange>();
            RegisterChildActivityStore<SolidFoodFeeding>();
            RegisterChildActivityStore<Sleeping>();
            RegisterChildActivityStore<TummyTime>();
            RegisterChildActivityStore<Crying>();
            RegisterChildActivityStore<BathTime>();
            RegisterChildActivityStore<Massage>();
            RegisterChildActivityStore<NailClipping>();
            RegisterChildActivityStore<OralCare>();
            RegisterChildActivityStore<Outdoor>();
            RegisterChildActivityStore<Playtime>();
            RegisterChildActivityStore<Reading>();
            RegisterChildActivityStore<Allergy>();
            RegisterChildActivityStore<DoctorVisit>();
            RegisterChildActivityStore<Illness>();
            RegisterChildActivityStore<ManualVaccine>();
            RegisterChildActivityStore<ManualVitalStat>();
            RegisterChildActivityStore<Milestone>();
            RegisterChildActivityStore<Supplement>();

            // Family activities
            RegisterFamilyActivityStore<Pumping>();
            // Family activities are keyed by family id instead of by child.
            RegisterFamilyActivityStore<MedicineCabinet>();

            // Running (in-process) activities
            RegisterInProcessChildActivityStore<InProcessBreastFeeding, BreastFeeding>();
            RegisterInProcessChildActivityStore<InProcessSleeping, Sleeping>();
            RegisterInProcessChildActivityStore<InProcessTummyTime, TummyTime>();
            RegisterInProcessChildActivityStore<InProcessCrying, Crying>();
            RegisterInProcessChildActivityStore<InProcessOralCare, OralCare>();
            RegisterInProcessChildActivityStore<InProcessOutdoor, Outdoor>();
            RegisterInProcessChildActivityStore<InProcessPlaytime, Playtime>();
            RegisterInProcessChildActivityStore<InProcessReading, Reading>();
            // Pumping is the only running activity kept per family, so it is registered directly
            // instead of through RegisterInProcessChildActivityStore.
            Container.Register<IInProcessFamilyActivityStore<InProcessPumping, Pumping>>(c => new InProcessFamilyActivityStore<InProcessPumping, Pumping>(c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.Hierarchy);

            // Milk bank
            RegisterFamilyEntityStore<InventoryItem>();
            // These stores have only the family-id form, as set up in RegisterFamilyEntityStore.
            RegisterFamilyEntityStore<Transfer>();
            RegisterFamilyEntityStore<Withdrawal>();
            Container.Register<IMilkBankSettingsStore>(c => new MilkBankSettingsStore(c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.Hierarchy);
            // Resolves to the same Hierarchy-reused instance as IMilkBankSettingsStore, so code
            // asking for either type shares one settings store.
            Container.Register<IEntityStore<MilkBankSettings>>(c => c.Resolve<IMilkBankSettingsStore>()).ReusedWithin(ReuseScope.Hierarchy);

            // Settings, marketing, purchases and policies
            Container.Register<IFamilySettingsStore>(c => new FamilySettingsStore(c.Resolve<IFileStore>(), c.Resolve<ISerializer>())).ReusedWithin(ReuseScope.Hierarchy);
            // These stores take no child or family id, and with Hierarchy reuse each is a single
            // instance for the whole app.
            Container.Register<IEntityStore<MarketingCampaignState>>(c => new GlobalEntityStore<MarketingCampaignState>(c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.Hierarchy);
            Container.Register<IEntityStore<LiveEvent>>(c => new GlobalEntityStore<LiveEvent>(c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.Hierarchy);
            Container.Register<IEntityStore<PurchaseDetail>>(c => new GlobalEntityStore<PurchaseDetail>(c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.Hierarchy);
            Container.Register<IEntityStore<PolicyAcceptance>>(c => new GlobalEntityStore<PolicyAcceptance>(c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.Hierarchy);

            // Reminders
            Container.Register<IReminderStore>(c => new ReminderStore(c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.Hierarchy);
            Container.Register<IEventReminderHistoryStore>(c => new EventReminderHistoryStore(c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.Hierarchy);
            // Built on IApplicationSettingsStore instead of the file store, so it follows
            // whichever settings store is registered, file-backed or demo.
            Container.Register<IEventSettingsStore>(c => new EventSettingsStore(c.Resolve<IApplicationSettingsStore>())).ReusedWithin(ReuseScope.Hierarchy);

            // Reference data (pick lists)
            RegisterReferenceDataStores(false);
        }

        /// <summary>
        /// In-memory stores for the demo: nothing the demo records reaches the device's files.
        /// </summary>
        public void RegisterDemoDataStores()
        {
            // Replaces the file-backed settings store. The EventSettingsStore near the end of this
            // method is built on this one.
            Container.Register<IApplicationSettingsStore>(c => new DemoApplicationStore()).ReusedWithin(ReuseScope.Hierarchy);
            Container.Register<IGrowthPercentilesStore>(c => new GrowthPercentilesStore()).ReusedWithin(ReuseScope.Hierarchy);

            // The same activity types, in the same groups, as in RegisterDataStores. Any type left
            // out here would keep its file store for resolves made after this call.
            RegisterDemoChildActivityStore<BottleFeeding>();
            RegisterDemoChildActivityStore<BreastFeeding>();
            RegisterDemoChildActivityStore<DiaperChange>();
            RegisterDemoChildActivityStore<SolidFoodFeeding>();
            RegisterDemoChildActivityStore<Sleeping>();
            RegisterDemoChildActivityStore<TummyTime>();
            RegisterDemoChildActivityStore<Crying>();
            RegisterDemoChildActivityStore<BathTime>();
            RegisterDemoChildActivityStore<Massage>();
            RegisterDemoChildActivityStore<NailClipping>();
            RegisterDemoChildActivityStore<OralCare>();
            RegisterDemoChildActivityStore<Outdoor>();
            RegisterDemoChildActivityStore<Playtime>();
            RegisterDemoChildActivityStore<Reading>();
            RegisterDemoChildActivityStore<Allergy>();
            RegisterDemoChildActivityStore<DoctorVisit>();
            RegisterDemoChildActivityStore<Illness>();
            RegisterDemoChildActivityStore<ManualVaccine>();
            RegisterDemoChildActivityStore<ManualVitalStat>();
            RegisterDemoChildActivityStore<Milestone>();
            RegisterDemoChildActivityStore<Supplement>();

            // Like the child stores above, each of these returns one captured store whatever
            // family id is asked for.
            RegisterDemoFamilyActivityStore<Pumping>();
            RegisterDemoFamilyActivityStore<MedicineCabinet>();

            RegisterDemoInProcessChildActivityStore<InProcessBreastFeeding, BreastFeeding>();
            RegisterDemoInProcessChildActivityStore<InProcessSleeping, Sleeping>();
            RegisterDemoInProcessChildActivityStore<InProcessTummyTime, TummyTime>();
            RegisterDemoInProcessChildActivityStore<InProcessCrying, Crying>();
            RegisterDemoInProcessChildActivityStore<InProcessOralCare, OralCare>();
            RegisterDemoInProcessChildActivityStore<InProcessOutdoor, Outdoor>();
            RegisterDemoInProcessChildActivityStore<InProcessPlaytime, Playtime>();
            RegisterDemoInProcessChildActivityStore<InProcessReading, Reading>();
            // Created once, at registration time, and returned by every resolve.
            var demoInProcessPumpingStore = new DemoInProcessFamilyActivityStore<InProcessPumping, Pumping>();
            Container.Register<IInProcessFamilyActivityStore<InProcessPumping, Pumping>>(c => demoInProcessPumpingStore).ReusedWithin(ReuseScope.Hierarchy);

            RegisterDemoFamilyEntityStore<InventoryItem>();
            RegisterDemoFamilyEntityStore<Transfer>();
            RegisterDemoFamilyEntityStore<Withdrawal>();
            Container.Register<IMilkBankSettingsStore>(c => new DemoMilkBankSettingsStore()).ReusedWithin(ReuseScope.Hierarchy);
            // As in RegisterDataStores, both types resolve to one shared demo settings store.
            Container.Register<IEntityStore<MilkBankSettings>>(c => c.Resolve<IMilkBankSettingsStore>()).ReusedWithin(ReuseScope.Hierarchy);

            // Unlike the other demo stores, this one still takes ISerializer from the container.
            Container.Register<IFamilySettingsStore>(c => new DemoFamilySettingsStore(c.Resolve<ISerializer>())).ReusedWithin(ReuseScope.Hierarchy);
            Container.Register<IEntityStore<MarketingCampaignState>>(c => new DemoEntityStore<MarketingCampaignState>()).ReusedWithin(ReuseScope.Hierarchy);
            Container.Register<IEntityStore<LiveEvent>>(c => new DemoEntityStore<LiveEvent>()).ReusedWithin(ReuseScope.Hierarchy);
            Container.Register<IEntityStore<PurchaseDetail>>(c => new DemoEntityStore<PurchaseDetail>()).ReusedWithin(ReuseScope.Hierarchy);
            Container.Register<IEntityStore<PolicyAcceptance>>(c => new DemoEntityStore<PolicyAcceptance>()).ReusedWithin(ReuseScope.Hierarchy);

            Container.Register<IReminderStore>(c => new DemoReminderStore()).ReusedWithin(ReuseScope.Hierarchy);
            Container.Register<IEventReminderHistoryStore>(c => new DemoEventReminderHistoryStore()).ReusedWithin(ReuseScope.Hierarchy);
            // The same EventSettingsStore class as in the file setup; here it sits on the
            // DemoApplicationStore registered above.
            Container.Register<IEventSettingsStore>(c => new EventSettingsStore(c.Resolve<IApplicationSettingsStore>())).ReusedWithin(ReuseScope.Hierarchy);

            // Passing true makes every pick-list store an in-memory one.
            RegisterReferenceDataStores(true);
        }

        /// <summary>
        /// Resolved without settings, the store is for the child selected at that moment.
        /// </summary>
        private void RegisterChildActivityStore<T>() where T : IChildActivity
        {
            // Each resolve with settings builds a new store named after the activity type (for
            // example "Sleeping" for Sleeping), for the child and family those settings carry.
            Container.Register<IChildActivityStore<T>, ChildActivityStoreSettings>((c, settings) => new ChildActivityStore<T>(typeof(T).Name, settings, c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.None);
            // The selected child is read at every resolve, not at registration. A store resolved
            // after the user picks another child serves that child, while a store already held
            // keeps the child it was built for.
            Container.Register<IChildActivityStore<T>>(c => new ChildActivityStore<T>(typeof(T).Name, GetSelectedChildActivityStoreSettings(), c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.None);
        }

        /// <summary>
        /// Resolved without a family id, the store follows the selected family (an empty id).
        /// </summary>
        private void RegisterFamilyActivityStore<T>() where T : IFamilyActivity
        {
            // Example: resolving IFamilyActivityStore<Pumping> with a family id gives a new store
            // named "Pumping" for that family.
            Container.Register<IFamilyActivityStore<T>, Guid>((c, familyId) => new FamilyActivityStore<T>(typeof(T).Name, familyId, c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.None);
            // Guid.Empty is passed to the store as its family id.
            Container.Register<IFamilyActivityStore<T>>(c => new FamilyActivityStore<T>(typeof(T).Name, Guid.Empty, c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.None);
        }

        private static ChildActivityStoreSettings GetSelectedChildActivityStoreSettings()
        {
            // A child must be selected: if SelectedChild is null, reading ChildId throws.
            var child = GlobalSettings.AppSettings.SelectedChild;
            return new ChildActivityStoreSettings(child.ChildId, child.FamilyId);
        }

        private void RegisterInProcessChildActivityStore<T, TB>() where T : IInProcessActivity<TB> where TB : IChildActivity
        {
            // One in-process store per activity type for the whole app, whatever child is
            // selected; the store takes no child settings.
            Container.Register<IInProcessChildActivityStore<T, TB>>(c => new InProcessChildActivityStore<T, TB>(c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.Hierarchy);
        }

        private void RegisterFamilyEntityStore<T>() where T : IFamilyEntity, new()
        {
            // There is no argument-free form, so callers must resolve these with a family id. Each
            // resolve builds a new store.
            Container.Register<IFamilyEntityStore<T>, Guid>((c, familyId) => new FamilyEntityStore<T>(c.Resolve<IFileStore>(), familyId)).ReusedWithin(ReuseScope.None);
        }

        /// <summary>
        /// The demo keeps one store per type whatever child or family is asked for, so what the
        /// demo records stays visible for the rest of the session.
        /// </summary>
        private void RegisterDemoChildActivityStore<T>() where T : IChildActivity
        {
            // The store is created at registration and captured by both lambdas below. Both
            // resolves therefore return it even though ReuseScope.None is set, and the settings
            // argument is ignored.
            var store = new DemoChildActivityStore<T>();
            Container.Register<IChildActivityStore<T>, ChildActivityStoreSettings>((c, settings) => store).ReusedWithin(ReuseScope.None);
            Container.Register<IChildActivityStore<T>>(c => store).ReusedWithin(ReuseScope.None);
        }

        private void RegisterDemoFamilyActivityStore<T>() where T : IFamilyActivity
        {
            // As for child stores, one captured store per type is returned, and the family id is
            // ignored.
            var store = new DemoFamilyActivityStore<T>();
            Container.Register<IFamilyActivityStore<T>, Guid>((c, familyId) => store).ReusedWithin(ReuseScope.None);
            Container.Register<IFamilyActivityStore<T>>(c => store).ReusedWithin(ReuseScope.None);
        }

        private void RegisterDemoInProcessChildActivityStore<T, TB>() where T : IInProcessActivity<TB> where TB : IChildActivity
        {
            // Hierarchy reuse gives one demo in-process store per type, built at the first
            // resolve.
            Container.Register<IInProcessChildActivityStore<T, TB>>(c => new DemoInProcessChildActivityStore<T, TB>()).ReusedWithin(ReuseScope.Hierarchy);
        }

        private void RegisterDemoFamilyEntityStore<T>() where T : IFamilyEntity, new()
        {
            // The store is created inside the lambda on the first resolve, using that resolve's
            // family id. Every later resolve returns the same store, whatever id it passes: a
            // store first made for family A is also returned when family B is asked for.
            IFamilyEntityStore<T> store = null;
            Container.Register<IFamilyEntityStore<T>, Guid>((c, familyId) => store ?? (store = new DemoFamilyEntityStore<T>(c.Resolve<IFileStore>(), familyId))).ReusedWithin(ReuseScope.None);
        }

        /// <summary>
        /// One store for each kind of reference data, in memory for the demo.
        /// </summary>
        private void RegisterReferenceDataStores(bool demo)
        {
            // Each kind of pick list gets a single store shared by all families. A new pick-list
            // type needs only one line here, and that line covers both the demo and file setups.
            RegisterReferenceDataStore<BathProduct>(demo);
            RegisterReferenceDataStore<BottleContents>(demo);
            RegisterReferenceDataStore<BreastFeedingStopReason>(demo);
            RegisterReferenceDataStore<CryingReason>(demo);
            RegisterReferenceDataStore<DiaperChangeAmount>(demo);
            RegisterReferenceDataStore<DiaperChangeColor>(demo);
            RegisterReferenceDataStore<DiaperChangeConsistency>(demo);
            RegisterReferenceDataStore<DosageType>(demo);
            RegisterReferenceDataStore<MassageProduct>(demo);
            RegisterReferenceDataStore<Medication>(demo);
            RegisterReferenceDataStore<MilestoneDescription>(demo);
            RegisterReferenceDataStore<IllnessCondition>(demo);
            RegisterReferenceDataStore<OutdoorCarrier>(demo);
            RegisterReferenceDataStore<PlaytimeType>(demo);
            RegisterReferenceDataStore<Reaction>(demo);
            RegisterReferenceDataStore<ReadingBookTitle>(demo);
            RegisterReferenceDataStore<SleepingInterruptionReason>(demo);
            RegisterReferenceDataStore<SolidFoodAmount>(demo);
            RegisterReferenceDataStore<SolidFoodType>(demo);
            RegisterReferenceDataStore<SoothingTechnique>(demo);
            RegisterReferenceDataStore<SupplementDescription>(demo);
            RegisterReferenceDataStore<SupplementReaction>(demo);
            RegisterReferenceDataStore<Vaccine>(demo);
        }

        private void RegisterReferenceDataStore<T>(bool demo) where T : IReferenceData
        {
            // The flag applies to the whole call, so the set of pick-list stores is either all
            // in-memory or all file-backed.
            if (demo)
            {
                Container.Register<IReferenceDataStore<T>>(c => new DemoReferenceDataStore<T>()).ReusedWithin(ReuseScope.Hierarchy);
            }
            else
            {
                // Hierarchy reuse keeps one store per kind for the whole app, built on the
                // container's IFileStore at first resolve.
                Container.Register<IReferenceDataStore<T>>(c => new ReferenceDataStore<T>(c.Resolve<IFileStore>())).ReusedWithin(ReuseScope.Hierarchy);
            }

            // The sync engine asks for a family's store: the items carry their FamilyId, so it is the same store.
            Container.Register<IReferenceDataStore<T>, Guid>((c, familyId) => c.Resolve<IReferenceDataStore<T>>());
        }
    }
}
