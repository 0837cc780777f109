/*
 * Builds the view-model locator: it wires services from a Funq container into global static
 * holders and keeps one cached field per screen's view model. The constructor stores the container
 * locator and resolves analytics and locale. It then builds application settings and registers a
 * factory for the app dependency helper. Unless it is called from a boot receiver, it goes on to
 * publish the remaining services globally and register messages. InitDataRelatedObjects must run
 * after that, because it reads the app settings and builds the reminder engine. The reminder
 * engine relies on the dependency helper registration and on services that only the full
 * constructor path assigns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Funq;
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.PCL;
using FenraVel.Common.PCL.Common.Services.Event;
using FenraVel.Common.PCL.Common.Services.Event.Components;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Marketing;
using FenraVel.Common.PCL.Common.Services.Security;
using FenraVel.Common.PCL.Common.Services.Marketplace;
using FenraVel.Common.PCL.Common.Services.Store.Event;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.PCL.Contracts.Services.LocaleService;
using FenraVel.Common.PCL.Contracts.Services.LocaleDateTime;
using FenraVel.Common.PCL.Contracts.Services.LongRunningTask;
using FenraVel.Models;
using FenraVel.Common.PCL.Common.Services.Authentication;
using FenraVel.Models.Event;
using FenraVel.Models.Enums;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Models.Setting.Reporting;
using FenraVel.ViewModels.Main;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Email;
using FenraVel.Contracts.Services.Marketplace;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.PCL.Contracts.Services.MarketingNotification;
using FenraVel.Common.Services;
using FenraVel.Common.PCL.ViewModels.DemoStores;
using FenraVel.Common.PCL.ViewModels.DailyActivity;
using FenraVel.Common.PCL.ViewModels.Health;
using FenraVel.Common.PCL.ViewModels.BabyCare;
using FenraVel.Common.PCL.ViewModels.Main;
using FenraVel.Common.PCL.ViewModels.MilkBank;
using FenraVel.Common.PCL.ViewModels.Reporting;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Common.PCL.ViewModels.Settings;
using FenraVel.Common.PCL.ViewModels.Events;
using FenraVel.Common.PCL.ViewModels.Settings.Main;
using FenraVel.Common.PCL.ViewModels.Settings.Reporting;
using FenraVel.Common.PCL.ViewModels.Settings.StartUp;
using FenraVel.Common.PCL.ViewModels;
using FenraVel.Common.PCL.ViewModels.Settings.Help;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;
using FenraVel.Common.PCL.ViewModels.Settings.Marketing;
using FenraVel.Common.PCL.ViewModels.Settings.Sharing;
using FenraVel.Common.PCL.ViewModels.Settings.Migration;
using FenraVel.ViewModels.DailyActivity;
using FenraVel.ViewModels.Health;
using FenraVel.ViewModels.Reporting;
using FenraVel.ViewModels.ReferenceData;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.ViewModels.Reporting.DailyActivity;
using FenraVel.ViewModels.Reporting.DailyActivity.ActivityDetailParts;
using FenraVel.ViewModels.Reporting.Health;
using FenraVel.ViewModels.BabyCare;
using FenraVel.ViewModels.Settings.StartUp;
using FenraVel.ViewModels.Settings;
using FenraVel.DataServiceClient;
using FenraVel.ViewModels.Settings.Main;
using FenraVel.Contracts.Services.Notification;
using FenraVel.Common.PCL.ViewModels.Base.Interfaces;
using FenraVel.ViewModels.Base.Interfaces;
using FenraVel.Common.PCL.Common.Services.Store;
using FenraVel.Common.PCL.ViewModels.Reporting.Health;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Contracts.Services.DeviceInfo;
using FenraVel.DataServiceClient.Contracts;
using FenraVel.Common.PCL.Common.Services;
using FenraVel.Common.PCL.Contracts.Services.Authentication;

namespace FenraVel.ViewModels
{
    public partial class ViewModelLocator : INotifyPropertyChanged
    {
        // ******************************************
        // user settings key names
        private const string PushNotificationMessageTypeKey = "MessageType";
        // ******************************************

        // ******************************************
        // services
        private INavigationService _navigationService;

        // cached view models

        //// shared objects
        // glance view model
        MainViewModel _mainViewModel;
        // History Screen has this as it's BindingContext
        public DailyJournalViewModel _dailyJournalViewModel;
        /// <summary>
        /// Public like _dailyJournalViewModel, unlike most cached fields here, so code outside the
        /// locator can read or replace the cached glance instance directly.
        /// </summary>
        public GlanceViewModel _glanceViewModel;

        ////BabyCareMain
        StatSummaryViewModel _statSummaryViewModel;

        //// StartUp area
        // StartView
        StartViewModel _startViewModel;

        // PrivacyAndTOSViewModel
        private PrivacyAndTOSViewModel _privacyAndTOSViewModel;
        // SelectSignInMethod
        private SelectSignInMethodViewModel _selectSignInMethodViewModel;
        // RegisterAccountViewModel
        private RegisterAccountViewModel _registerAccountViewModel;
        // CreateFamilyViewModel
        private CreateFamilyViewModel _createFamilyViewModel;
        // ConfigureDemoViewModel
        private ConfigureDemoViewModel _configureDemoViewModel;

        //// Health Main Screen
        HealthMainViewModel _healthMainViewModel;
        //// Doctor's Visit
        static DoctorVisitViewModel _doctorVisitViewModel;
        //// Illness
        static IllnessViewModel _illnessViewModel;

        //// Allergy
        static AllergyViewModel _allergyViewModel;

        //// MedicineCabinet
        static MedicineCabinetViewModel _medicineCabinetViewModel;

        //// Manual Vaccine
        static ManualVaccineViewModel _manualVaccineViewModel;

        //// Manual VitalStat
        static ManualVitalStatViewModel _manualVitalStatViewModel;

        //// Milestone
        static MilestoneViewModel _milestoneViewModel;

        //// Supplement
        static SupplementViewModel _supplementViewModel;

        //// Daily Activity
        // Feeding
        static BottleFeedingViewModel _bottleFeedingViewModel;
        /// <summary>
        /// Static, like most activity view models here, so one instance is shared by every
        /// ViewModelLocator and outlives any single locator.
        /// </summary>
        static BreastFeedingViewModel _breastFeedingViewModel;

        // DiaperChange
        static DiaperChangeViewModel _diaperChangeViewModel;

        // Pumping
        static PumpingViewModel _pumpingViewModel;

        /// <summary>
        /// Static as well, so solid-food feeding state is shared in the same way as the other
        /// static activity view models.
        /// </summary>
        static SolidFoodFeedingViewModel _solidFoodFeedingViewModel;

        // Sleeping
        static SleepingViewModel _sleepingViewModel;

        // TummyTime
        static TummyTimeViewModel _tummyTimeViewModel;

        // Crying
        static CryingViewModel _cryingViewModel;

        // AllFeedingsHistoryViewModel
        AllFeedingsHistoryViewModel _allFeedingsHistoryViewModel;

        //// Baby Care 

        // Baby Care Main Screen
        BabyCareMainViewModel _babyCareMainViewModel;
        // bathtime
        static BathTimeViewModel _bathTimeViewModel;
        // massage
        static MassageViewModel _massageViewModel;
        // nailclipping
        static NailClippingViewModel _nailClippingViewModel;
        // playtime
        static PlaytimeViewModel _playtimeViewModel;
        // oralcareViewModel
        static OralCareViewModel _oralCareViewModel;
        // outdoor
        static OutdoorViewModel _outdoorViewModel;
        // reading
        static ReadingViewModel _readingViewModel;
        //// Tool 

        // Milk Bank
        MilkBankMainViewModel _milkBankMainViewModel;
        /// <summary>
        /// Milk bank view models are instance fields, unlike the static activity ones, so a new
        /// locator starts with none of them cached.
        /// </summary>
        MilkBankSettingsViewModel _milkBankSettingsViewModel;
        MilkBankGoalViewModel _milkBankGoalViewModel;
        MilkBankDepositViewModel _milkBankDepositViewModel;
        MilkBankTransferViewModel _milkBankTransferViewModel;
        MilkBankWithdrawalViewModel _milkBankWithdrawalViewModel;
        MilkBankViewSelectInventoryViewModel _milkBankViewSelectInventoryViewModel;
        MilkBankTransferHistoryViewModel _milkBankTransferHistoryViewModel;
        MilkBankWithdrawalHistoryViewModel _milkBankWithdrawalHistoryViewModel;

        // Manage Events Screen
        ManageEventsViewModel _manageEventsViewModel;

        // Event Details Screen
        EventDetailsViewModel _eventDetailsViewModel;

        // Add Edit Event Screen
        AddEditEventViewModel _addEditEventViewModel;

        // Edit Reminder Screen
        EditReminderViewModel _editReminderViewModel;

        //reporting
        //reportingMain
        ReportingMainViewModel _reportingMainViewModel;
        //activity
        ActivitySummaryViewModel _activitySummaryViewModel;
        /// <summary>
        /// Detail view model for the activity report; instance-level, so each locator holds its own
        /// cached instance.
        /// </summary>
        ActivityDetailViewModel _activityDetailViewModel;
        //report parts
        SleepingViewModelPart _sleepingViewModelPart;
        //Health report
        GrowthViewModel _growthViewModel;
        /// <summary>
        /// Instance field cached per locator, like the growth view model above it.
        /// </summary>
        VaccinesViewModel _vaccinesViewModel;
        /// <summary>
        /// Typed by interface rather than by a concrete class, so any implementation of
        /// IExportActivityViewModel can be cached here.
        /// </summary>
        IExportActivityViewModel _exportActivityViewModel;
        //pediatrician report
        PediatricianReportViewModel _pediatricianReportViewModel;

        // other tools -- tools view models
        ToolsMainViewModel _toolsMainViewModel;

        //Stats
        protected ActivityStatsViewModel _activityStatsViewModel;
        /// <summary>
        /// Instance field; it is cached separately from the static MilestoneViewModel used for
        /// entering milestones.
        /// </summary>
        MilestoneReportViewModel _milestoneReportViewModel;

        // help screens
        HelpFaqViewModel _helpFaqViewModel;

        // app store
        // select favorite menu items
        SelectFavoriteMenuItemsViewModel _selectFavoriteMenuItemsViewModel;
        // purchase premium icon
        PurchaseAddOnsViewModel _purchaseAddOnsViewModel;

        //upgrade offer
        UpgradeOfferViewModel _designTimeUpgradeOfferViewModel;

        // ******************************************
        // settings view models

        // cached view models
        //main settings
        MainSettingsViewModel _mainSettingsViewModel;
        /// <summary>
        /// Settings view models from here down are instance fields, so their cached objects belong
        /// to this locator alone.
        /// </summary>
        TimeCalculationSettingsViewModel _timeCalculationSettingsViewModel;
        NightModeSettingsViewModel _nightModeSettingsViewModel;
        BackgroundSettingsViewModel _backgroundSettingsViewModel;
        ConfigureBackgroundSettingsViewModel _configureBackgroundSettingsViewModel;
        /// <summary>
        /// Reporting-group reference data has a list view model and an edit view model, each cached
        /// in its own field.
        /// </summary>
        ViewReferenceDataReportingGroupsViewModel _viewReferenceDataReportingGroupsViewModel;
        EditReferenceDataReportingGroupViewModel _editReferenceDataReportingGroupViewModel;

        // Joining Another Family
        JoinExistingFamilyViewModel _joinExistingFamilyViewModel;

        // Duplicate Child Found
        DupChildJoinOptionsViewModel _dupChildJoinOptionsViewModel;

        /// <summary>
        /// Instance field with no section comment; it is cached next to the family-joining view
        /// models.
        /// </summary>
        ProFamilyAssignmentViewModel _proFamilyAssignmentViewModel;

        // security settings
        ManageSharingViewModel _manageSharingViewModel;
        /// <summary>
        /// Invite, member and family management view models are each cached in their own field
        /// beside the sharing view model.
        /// </summary>
        InviteMemberViewModel _inviteMemberViewModel;
        ManageMemberViewModel _manageMemberViewModel;
        ManageFamilyViewModel _manageFamilyViewModel;

        // Marketing Messages
        MarketingMessagesViewModel _marketingMarketingMessagesViewModel;

        // Migrate Unassigned Historical Activity (Pumping) to a family
        MigrateUnassignedPumpingToFamilyViewModel _migrateUnassignedPumpingToFamilyViewModel;

        // ******************************************
        // Reference Data Related  
        protected ReferenceDataViewModels _referenceDataViewModels;
        // RelayCommand for user clicking on a MenuItem object in the menu
        private RelayCommand<MenuItem> _executeMenuItem;

        // ******************************************


        static InProcessActivityContainer _inProcessActivityContainer;

        /// <summary>
        /// Static flags, so a pending-work state set through one locator is seen by every other
        /// locator in the process.
        /// </summary>
        static bool _isWaitingToCheckAndPeformInitialSyncing;
        static bool _isWaitingToSyncShares;
        static bool _isWaitingToSyncActivities;
        static bool _isWaitingToSyncInProcessActivities;
        static bool _isWaitingToSyncEventInfo;

        /// <summary>
        /// Nullable and static, so it can also hold "not set" besides true or false, and that state
        /// is shared across locators.
        /// </summary>
        static bool? _sendAnalytics;

        /// <summary>
        /// Per-instance flag, unlike the static sync flags above, so each locator tracks its own
        /// glance loading.
        /// </summary>
        private bool _isLoadingGlance;
        /// <summary>
        /// Instance list of menu items; it is kept per locator, separate from the list handed to
        /// the dependency helper factory.
        /// </summary>
        private List<MenuItem> _allAvailableMenuItems;
        #region properties

        /// <summary>
        /// Static with a public setter; each constructor call overwrites it, so the most recently
        /// built locator's container wins for all static users.
        /// </summary>
        public static IContainerLocator ContainerLocator { get; set; }

        /// <summary>
        /// The family invite last received, kept until the join page takes its code.
        /// </summary>
        public virtual global::FenraVel.Common.PCL.Models.Setting.Sharing.LinkInvite LinkInvite { get; set; }

        /// <summary>
        /// Reads through to GlobalSettings on every access, so it returns whatever
        /// ApplicationSettings the constructor last assigned, not a copy.
        /// </summary>
        public ApplicationSettings AppSettings { get { return GlobalSettings.AppSettings; } }

        #endregion properties

        // loads dependencies for the ViewModels
        public ViewModelLocator(IContainerLocator containerLocator, bool isCalledFromBootReceiver = false)
        {
            // Save the container locator, because it is used in classes which do not know about the DataServiceClient.
            ContainerLocator = containerLocator;

            // Make the Analytics instance globally available. This simplifies other classes which need it.
            GlobalServices.Analytics = ContainerLocator.Container.Resolve<IAnalytics>();

            // Translate & cache resources which code needs to translate for userr messages
            // or other dynamic functions

            ILocaleService localeService = containerLocator.Container.Resolve<ILocaleService>();
            // The culture reported by the locale service is applied back to it before application
            // settings or any view model is built.
            var cultureInfo = localeService.GetCurrentCultureInfo();

            // Setting the locale here happens before GlobalSettings.AppSettings is created, so
            // that object is built after the locale is set.
            localeService.SetLocale(cultureInfo);

            // create application settings
            GlobalSettings.AppSettings = new ApplicationSettings(ContainerLocator.Container.Resolve<IApplicationSettingsStore>(),
                                                                 ContainerLocator.Container.Resolve<IDeviceInfoService>(),
                                                                 ContainerLocator.Container.Resolve<IAnalytics>(), false);

            // The lambda runs when IAppDependencyHelper is first resolved, not now, so it reads
            // GlobalSettings.AppSettings and calls GetAllAvailableMenuItems at that moment.
            // ReuseScope.Hierarchy makes Funq reuse that one instance within this container and
            // its child containers.
            containerLocator.Container.Register<IAppDependencyHelper>(c => new AppDependencyHelper(GlobalSettings.AppSettings, GetAllAvailableMenuItems(), ContainerLocator))
                .ReusedWithin(ReuseScope.Hierarchy);

            // The boot receiver path ends once app settings and the dependency helper registration
            // are in place. Navigation, the global services below, message registration and
            // design-time data are all skipped.
            if (isCalledFromBootReceiver)
            {
                // After this return, GlobalServices fields such as DeviceNotificationService and
                // LongRunningTaskService are not assigned by this constructor, and
                // CreateReminderEngine reads them.
                return;
            }

            // Services
            _navigationService = ContainerLocator.Container.Resolve<INavigationService>();

            // Make such services globally available to viewModels that wouldn't otherwise have access to Funq resolve.
            GlobalServices.FileStore = ContainerLocator.Container.Resolve<IFileStore>();
            // Every full constructor call overwrites each of these GlobalServices entries with
            // whatever the container resolves at that time.
            GlobalServices.NotificationService = ContainerLocator.Container.Resolve<INotificationService>();
            GlobalServices.InProcessIndicatorService = ContainerLocator.Container.Resolve<IInProcessIndicatorService>();
            GlobalServices.DeviceNotificationService = ContainerLocator.Container.Resolve<IDeviceNotificationService>();
            GlobalServices.DeviceInfoService = ContainerLocator.Container.Resolve<IDeviceInfoService>();
            GlobalServices.CommunicationService = ContainerLocator.Container.Resolve<ICommunicationService>();
            GlobalServices.MarketplaceService = ContainerLocator.Container.Resolve<IMarketplaceService>();
            GlobalServices.DispatcherService = ContainerLocator.Container.Resolve<FenraVel.Contracts.Services.Dispatcher.IDispatcherService>();
            GlobalServices.LongRunningTaskService = ContainerLocator.Container.Resolve<ILongRunningTaskService>();
            GlobalServices.LocaleDateTimeService = ContainerLocator.Container.Resolve<ILocaleDateTimeService>();
            GlobalServices.AuthenticationService = ContainerLocator.Container.Resolve<IAuthenticationService>();
            GlobalServices.DevicePermissionService = ContainerLocator.Container.Resolve<IDevicePermissionService>();
            GlobalServices.PopupNotificationService = ContainerLocator.Container.Resolve<IPopupNotificationService>();
            // The RegistrationService slot is filled from the IRegistrationEngine registration.
            GlobalServices.RegistrationService = ContainerLocator.Container.Resolve<IRegistrationEngine>();
            GlobalServices.PurchaseLevelManager = ContainerLocator.Container.Resolve<FenraVel.Common.PCL.Common.Services.Marketplace.IPurchaseLevelManager>();

            // register messages that this object may send or accept
            RegisterGlobalMessages();

            // Only when running inside a designer tool; at run time this check skips design-time
            // setup.
            if (Common.DesignerProperties.IsInDesignTool)
            {
                ConfigureDesignTimeData();
            }
        }

        /// <summary>
        /// Virtual with an empty body, so a derived locator can add steps after construction; the
        /// base adds none.
        /// </summary>
        public virtual void PostInit(bool isCalledFromBootReceiver = false)
        {
        }

        /// <summary>
        /// must be called after GlobalSettings.AppSettings is set
        /// </summary>
        public void InitDataRelatedObjects()
        {
            // Resolved here rather than in the constructor, so the family settings store is only
            // fetched once data objects are initialised.
            GlobalSettings.FamilySettingsStore = ContainerLocator.Container.Resolve<IFamilySettingsStore>();

            // Built directly, not resolved; only its campaign-state store comes from the
            // container, so each call makes a new marketing engine.
            GlobalServices.MarketingEngine = new MarketingEngine(ContainerLocator.Container.Resolve<IEntityStore<MarketingCampaignState>>());

            // Must come after the constructor's full path, because CreateReminderEngine reads
            // services the constructor publishes to GlobalServices.
            GlobalServices.ReminderEngine = CreateReminderEngine();

            // Marketing notifications and security access are resolved after the two engines above
            // are in place.
            GlobalServices.MarketingNotificationService = ContainerLocator.Container.Resolve<IMarketingNotificationService>();

            GlobalServices.SecurityAccessService = ContainerLocator.Container.Resolve<ISecurityAccessService>();

            // These three settings view models are reset after the stores above are replaced;
            // other cached view models in this class keep their instances.
            MainSettingsViewModel = null;

            NightModeSettingsViewModel = null;
            ConfigureBackgroundSettingsViewModel = null;
        }

        /// <summary>
        /// Assembles the reminder engine from stores resolved from the container, a notification
        /// generator, an event store and one strategy factory per event type. As a side effect, it
        /// registers the chosen event store in the container so that other code resolves that same
        /// instance.
        /// </summary>
        private ReminderEngine CreateReminderEngine()
        {
            var reminderStore = ContainerLocator.Container.Resolve<IReminderStore>();
            var eventReminderHistoryStore = ContainerLocator.Container.Resolve<IEventReminderHistoryStore>();
            var eventSettingsStore = ContainerLocator.Container.Resolve<IEventSettingsStore>();
            // Resolving this triggers the factory registered in the constructor, so it needs
            // GlobalSettings.AppSettings to be set already.
            var appHelper = ContainerLocator.Container.Resolve<IAppDependencyHelper>();
            // Read from GlobalServices rather than resolved, so it is whatever value the
            // constructor last assigned there.
            var deviceNotificationService = GlobalServices.DeviceNotificationService;
            GetAllAvailableMenuItems();

            // One title-and-message generator shared by all three reminder strategies below.
            var nttHelper = new NotificationTitleAndMessageGenerator(appHelper, ContainerLocator.Container.Resolve<IActivityEventHelperFactory>());

            // The same generator instance is passed to the event store and to the reminder engine,
            // so both produce notifications through one object.
            var notificationGenerator = new NotificationGenerator(eventReminderHistoryStore,
                deviceNotificationService, new ReminderToNotification(deviceNotificationService, 
                    ContainerLocator.Container.Resolve<FenraVel.Common.PCL.Contracts.Services.Serializer.ISerializer>()));

            // Holds the event store chosen below; the same instance is captured by the container
            // registration and passed to the engine.
            IEventStore eventStore2;

            // Demo builds use DemoEventStore, which is built without the file store, reminder
            // stores or notification generator.
            if (GlobalSettings.IsDemoVersion)
            {
                eventStore2 = new DemoEventStore();
            }
            else
            {
                // The real store gets the file store plus the same reminder, history and
                // notification objects that the engine receives.
                eventStore2 = new EventStore(ContainerLocator.Container.Resolve<IFileStore>(), ContainerLocator.Container.Resolve<IReminderStore>(), ContainerLocator.Container.Resolve<IEventReminderHistoryStore>(), notificationGenerator);
            }
            
            // The lambda returns the already-built eventStore2, so each resolve of IEventStore
            // yields this one object, not a new store.
            ContainerLocator.Container.Register<IEventStore>(c => eventStore2).ReusedWithin(ReuseScope.Hierarchy);

            // Built once outside the dictionary, so the Recurring entry returns this same instance
            // on every call. By contrast, the OneTime and Daily entries build a new strategy each
            // time their lambda runs.
            var recurringStrategy = new Common.PCL.Common.Services.Event.Components.Strategies.RecurringReminderStrategy(nttHelper, eventReminderHistoryStore, ContainerLocator.Container.Resolve<IActivityEventHelperFactory>());

            // Maps each EventType to a factory. For example, calling the Daily entry twice gives
            // two separate DailyReminderStrategy objects, while calling the Recurring entry twice
            // gives the same object.
            var reminderStrategies = new Dictionary<EventType, Func<IReminderStrategy>>
            {
                {EventType.OneTime, () => new Common.PCL.Common.Services.Event.Components.Strategies.OneTimeReminderStrategy(nttHelper)},
                {EventType.Daily, () => new Common.PCL.Common.Services.Event.Components.Strategies.DailyReminderStrategy(nttHelper, eventReminderHistoryStore)},
                {EventType.Recurring, () => recurringStrategy}
            };

            // SyncEngine is passed as a lambda, so the engine reads GlobalServices.SyncEngine when
            // it calls it, not at construction time. This lets SyncEngine be assigned after this
            // point.
            return new ReminderEngine(notificationGenerator, eventSettingsStore, eventStore2, reminderStore,
                eventReminderHistoryStore, GlobalServices.LongRunningTaskService, reminderStrategies, () => GlobalServices.SyncEngine,
                ContainerLocator.Container.Resolve<IDevicePermissionService>(),appHelper,deviceNotificationService, GlobalServices.Analytics);
        }

        private void ConfigureDesignTimeData()
        {
        }
    }
}
