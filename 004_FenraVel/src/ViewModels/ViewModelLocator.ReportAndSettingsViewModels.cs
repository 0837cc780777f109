/*
 * Lazily builds and caches the reporting, tools, settings, family-sharing, marketing and migration
 * view models that pages bind to. Most getters create their instance on first read from services
 * resolved through ContainerLocator.Container, and most setters dispose the old instance before
 * storing the new one, so assigning null makes the next read build a fresh one. Menu-driven
 * screens filter Main.AllMenuItems or GetAllAvailableMenuItems and refresh lock status before
 * handing the list over, and child-scoped stores are keyed by the selected child's ids read at
 * creation time. Several view models receive the locator itself or another cached view model,
 * which ties their lifetimes together. Static members coordinate syncing: a polling wait for a
 * network and a sync claim before a hand-off to the long-running task service, plus a guarded
 * device-info sync.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.PCL.ViewModels.Events;
using FenraVel.Common.PCL.Models;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.PCL.ViewModels.Reporting;
using FenraVel.Common.PCL.ViewModels.Settings;
using FenraVel.Common.PCL.ViewModels.Settings.Help;
using FenraVel.Common.PCL.Common.Services.Marketplace;
using FenraVel.ViewModels.Settings;
using FenraVel.Common.PCL.ViewModels.Settings.Sharing;
using FenraVel.ViewModels.Settings.Main;
using FenraVel.Common.PCL.ViewModels.Settings.Sharing;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.PCL.ViewModels.Settings.Main;
using FenraVel.Common.PCL.ViewModels.Settings.Reporting;
using FenraVel.Common.PCL.ViewModels.Settings.Sharing;
using FenraVel.Common.PCL.ViewModels.Settings.Migration;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Models.Setting.Marketing;
using FenraVel.ViewModels.Reporting.Health;
using FenraVel.Models.Health;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Setting.DataStore;
using FenraVel.Contracts.Services.Stores;
using FenraVel.ViewModels.Reporting;
using FenraVel.ViewModels.Reporting.DailyActivity.ActivityDetailParts;
using FenraVel.ViewModels.Base.Interfaces;
using FenraVel.Common.PCL.Common.Services.Marketplace;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.Reporting.DailyActivity;
using FenraVel.Resx.Settings.Reporting;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using System.Diagnostics.Contracts;using FenraVel.Common.Services;
using Funq;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Resx;
using FenraVel.Resx.Settings.Help;
using FenraVel.Resx.Settings.Marketing;
using FenraVel.Resx.Settings.Main;
using FenraVel.Common.PCL.Contracts.Services.DeepLinking;
using FenraVel.Common.PCL.Common.Services;
using FenraVel.Common.PCL.ViewModels.Reporting.Service;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using FenraVel.Contracts.Services.Email;
using FenraVel.Models.Setting.Marketplace;
using FenraVel.Common.PCL.ViewModels.Settings.Marketing;
using FenraVel.Common.PCL.Contracts.Services.UpdateManager;
using FenraVel.Common.PCL.ViewModels.Reporting.Health;

namespace FenraVel.ViewModels
{
	public partial class ViewModelLocator : INotifyPropertyChanged
	{
        /// <summary>
        /// Same lazy pattern as most properties here: the getter builds the view model once from
        /// the shared navigation service plus a reminder store and device permission service
        /// resolved from the container, and later reads return that same instance.
        /// </summary>
        public EditReminderViewModel EditReminderViewModel
        {
            get
            {
                // The null check is the only cache test, so after the setter stores null the next
                // read builds a new instance with freshly resolved services.
                if (_editReminderViewModel == null)
                {
                    _editReminderViewModel = new EditReminderViewModel (_navigationService, 
                                                                        ContainerLocator.Container.Resolve<IReminderStore> (), 
                                                                        ContainerLocator.Container.Resolve<IDevicePermissionService> ());
                }

                return _editReminderViewModel;
            }
            set
            {
                // The replaced instance is disposed before the field is overwritten; the
                // null-conditional call covers the first assignment and repeated null assignments.
                _editReminderViewModel?.Dispose();
                _editReminderViewModel = value;
            }
        }

        /// <summary>
        /// Builds the charts-and-reports hub from the shared menu catalogue rather than from its
        /// own list, so the hub shows the same items, in the same state, as the main menu.
        /// </summary>
        public ReportingMainViewModel ReportingMainViewModel
        {
            get
            {
                if (_reportingMainViewModel == null)
                {
                    // Keeps only ChartsReports items and drops any whose id is Unknown, so
                    // placeholder entries never reach the hub; ToList fixes the result so the lock
                    // update and the view model work on one concrete list.
                    var menu = (from i in Main.AllMenuItems
                                where i.MenuItemType == Models.Enums.MenuItemTypes.ChartsReports && i.MenuItemId != global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Unknown
                                select i)
                        .ToList ();

                    // Lock status is refreshed before construction, so the view model receives
                    // items whose locked state matches the current purchase level at the time of
                    // first access; a later change needs the property reset to null to be
                    // reflected here.
                    Main.UpdateMenuItemLockStatus(menu);

                    // Resolves a navigation service from the container instead of using the
                    // _navigationService field that the activity view models use.
                    _reportingMainViewModel = new ReportingMainViewModel (ContainerLocator.Container.Resolve<INavigationService> (), menu);
                }

                return _reportingMainViewModel;
            }
            set
            {
                _reportingMainViewModel?.Dispose();
                _reportingMainViewModel = value;
            }
        }

        public ActivitySummaryViewModel ActivitySummaryViewModel
        {
            get
            {
                if (_activitySummaryViewModel == null)
                {
                    _activitySummaryViewModel = new ActivitySummaryViewModel (_navigationService, ContainerLocator.Container.Resolve<IFamilySettingsStore>());
                }

                return _activitySummaryViewModel;
            }
            set
            {
                _activitySummaryViewModel?.Dispose();
                _activitySummaryViewModel = value;
            }
        }

        public ActivityDetailViewModel ActivityDetailViewModel
        {
            get
            {
                if (_activityDetailViewModel == null)
                {
                    _activityDetailViewModel = new ActivityDetailViewModel (_navigationService, ContainerLocator.Container.Resolve<IFamilySettingsStore>());
                }

                return _activityDetailViewModel;
            }
            set
            {
                _activityDetailViewModel?.Dispose();
                _activityDetailViewModel = value;
            }
        }

        /// <summary>
        /// Has no setter, so the part is created once and kept for the locator's lifetime; nothing
        /// here disposes it.
        /// </summary>
        public SleepingViewModelPart SleepingViewModelPart
        {
            get
            {
                if (_sleepingViewModelPart == null)
                {
                    _sleepingViewModelPart = new SleepingViewModelPart (_navigationService);
                }

                return _sleepingViewModelPart;
            }
        }

        /// <summary>
        /// The growth charts combine doctor visits and manually entered vital stats with percentile
        /// reference data, so three stores are gathered before construction.
        /// </summary>
        public GrowthViewModel GrowthViewModel
        {
            get
            {
                if (_growthViewModel == null)
                {
                    // Captures the selected child's ids once; both child stores below share this
                    // settings object, so they always point at the same child and family.
                    var childActivityStoreSettings = GetCurrentChildActivityStoreSettings ();

                    // The container overload with a second type argument passes the settings to
                    // the store's construction, scoping doctor-visit data to the child chosen
                    // above.
                    var doctorVisitStore =
                        ContainerLocator.Container.Resolve<IChildActivityStore<DoctorVisit>, ChildActivityStoreSettings>(childActivityStoreSettings);

                    var manualVitalStatStore =
                        ContainerLocator.Container.Resolve<IChildActivityStore<ManualVitalStat>, ChildActivityStoreSettings>(childActivityStoreSettings);

                    // Percentile data is resolved without child settings because it is not tied to
                    // a particular child.
                    var growthPercentilesStore =
                        ContainerLocator.Container.Resolve<IGrowthPercentilesStore>();

                    // The cached view model keeps the stores of the child that was selected on
                    // first access; after the selected child changes, the property must be set to
                    // null for the next read to bind the new child.
                    _growthViewModel = new GrowthViewModel(_navigationService, doctorVisitStore, manualVitalStatStore, growthPercentilesStore);
                }

                return _growthViewModel;
            }
            set 
            {
                _growthViewModel?.Dispose ();
                _growthViewModel = value;
            }
        }

        /// <summary>
        /// Mirrors GrowthViewModel: doctor visits plus manually entered vaccines, both scoped to
        /// the child selected when the instance is first built.
        /// </summary>
        public VaccinesViewModel VaccinesViewModel
        {
            get
            {
                if (_vaccinesViewModel == null)
                {
                    // For example, a selected child with ChildId 7 in FamilyId 3 yields settings
                    // (7, 3), and both stores resolved below read only that child's records.
                    var childActivityStoreSettings = GetCurrentChildActivityStoreSettings ();

                    var doctorVisitStore =
                        ContainerLocator.Container.Resolve<IChildActivityStore<DoctorVisit>, ChildActivityStoreSettings> (childActivityStoreSettings);

                    var manualVaccineStore =
                        ContainerLocator.Container.Resolve<IChildActivityStore<ManualVaccine>, ChildActivityStoreSettings> (childActivityStoreSettings);

                    _vaccinesViewModel = new VaccinesViewModel (_navigationService, doctorVisitStore, manualVaccineStore);

                }

                return _vaccinesViewModel;
            }
            set 
            {
                _vaccinesViewModel?.Dispose ();
                _vaccinesViewModel = value;
            }
        }

        /// <summary>
        /// Unlike the lazily built properties, the getter returns whatever was last assigned and is
        /// null until a caller sets it.
        /// </summary>
        public IExportActivityViewModel ExportActivityViewModel
        {
            get { return _exportActivityViewModel; }
            set 
            {
                // A null assignment skips initialisation and simply clears the field.
                if (value != null)
                {
                    // The runtime type of the value must be a constructed generic type; its first
                    // type argument is the activity type the export covers, and the lookup below
                    // matches on it.
                    var t = value.GetType().GenericTypeArguments[0];

                    // Searches every available menu item for one whose TypeOfActivity equals that
                    // type; FirstOrDefault keeps the first match when several items share a type
                    // and yields null when none do.
                    var menuItem = GetAllAvailableMenuItems ().FirstOrDefault (m => m.TypeOfActivity == t);
                    // Falls back to an empty name when no menu item matches, so PostInit is called
                    // in every non-null case.
                    var activityName = string.Empty;

                    if (menuItem != null)
                    {
                        activityName = menuItem.DisplayName;
                    }

                    // PostInit runs before the value is stored, so anything reading the property
                    // already gets an initialised instance; the child name comes from the
                    // currently selected child and will throw if no child is selected.
                    value.PostInit (activityName, GlobalSettings.AppSettings.SelectedChild.Name);
                }

                _exportActivityViewModel = value; 
            }
        }

        /// <summary>
        /// The pediatrician report is scoped by a menu list chosen from all available items,
        /// together with a report-data service and the family settings store.
        /// </summary>
        public PediatricianReportViewModel PediatricianReportViewModel
        {
            get
            {
                if (_pediatricianReportViewModel == null)
                {
                    // Child daily activities go into the report, except doctor visits, the health
                    // add-on entry and the all-feedings history view (its feedings come in under their
                    // own items). Two health items are added by id: illness and supplements.
                    var menu = (from m in GetAllAvailableMenuItems ()
                                where 
                                (
                                    (m.MenuItemType == Models.Enums.MenuItemTypes.DailyActivity && m.ActivityType == Models.Setting.ActivityType.Child &&
                                     m.MenuItemId != global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.DoctorVisit && m.MenuItemId != global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.AllHealth &&
                                     m.MenuItemId != global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.AllFeedings) || 
                                    m.MenuItemId == global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Illness || 
                                    m.MenuItemId == global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Supplement
                                )
                                select m)
                            .ToList ();

                    // The filtered menu is passed to the view model together with the pediatrician
                    // report data service, so the report covers exactly the items the query above
                    // kept.
                    _pediatricianReportViewModel = 
                        _pediatricianReportViewModel = new PediatricianReportViewModel (
                            _navigationService, 
                            ContainerLocator.Container.Resolve<IReportDataService<PediatricianReportData>> (),
                            ContainerLocator.Container.Resolve<IFamilySettingsStore>(),
                            menu);
                }

                return _pediatricianReportViewModel;
            }
            set 
            {
                _pediatricianReportViewModel?.Dispose ();
                _pediatricianReportViewModel = value;
            }
        }

        /// <summary>
        /// Built the same way as ReportingMainViewModel but for the Tools menu type, sharing the
        /// Main catalogue and its lock logic.
        /// </summary>
        public ToolsMainViewModel ToolsMainViewModel
        {
            get
            {
                if (_toolsMainViewModel == null)
                {
                    // Keeps only Tools items and excludes the Unknown id, giving a concrete list
                    // that the lock update and the view model share.
                    var menu = (from i in Main.AllMenuItems
                                where i.MenuItemType == Models.Enums.MenuItemTypes.Tools && i.MenuItemId != global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Unknown
                                select i)
                        .ToList ();

                    // Lock status must be updated before construction, for the same reason as the
                    // reporting hub: the view model receives the list as it stands at that moment.
                    Main.UpdateMenuItemLockStatus(menu);

                    _toolsMainViewModel = new ToolsMainViewModel (ContainerLocator.Container.Resolve<INavigationService> (), menu);
                }

                return _toolsMainViewModel;
            }
            set
            {
                _toolsMainViewModel?.Dispose();
                _toolsMainViewModel = value;
            }
        }

        /// <summary>
        /// Activity statistics take the generic report-data service, unlike the pediatrician
        /// report, which takes the pediatrician-specific one.
        /// </summary>
        public ActivityStatsViewModel ActivityStatsViewModel
        {
            get
            {
                if (_activityStatsViewModel == null)
                {
                    _activityStatsViewModel = new ActivityStatsViewModel (ContainerLocator.Container.Resolve<INavigationService> (),
                                                                          ContainerLocator.Container.Resolve<IReportDataService<ReportData>> (),
                                                                          ContainerLocator.Container.Resolve<IFamilySettingsStore> ());
                    // Default report settings are applied only on first creation here; an instance
                    // assigned through the setter is stored as is and does not pass through this
                    // call.
                    _activityStatsViewModel.DefaultReportSettings();
                }

                return _activityStatsViewModel;
            }
            set
            {
                _activityStatsViewModel?.Dispose();
                _activityStatsViewModel = value;
            }
        }

        /// <summary>
        /// The milestone report takes a milestone store and the shared navigation service.
        /// </summary>
        public MilestoneReportViewModel MilestoneReportViewModel
        {
            get
            {
                if (_milestoneReportViewModel == null)
                {
                    // Resolved without ChildActivityStoreSettings, unlike the growth and vaccine
                    // stores, so it is not scoped to the child selected at creation time.
                    var milestoneStore =
                        ContainerLocator.Container.Resolve<IChildActivityStore<Milestone>> ();

                    _milestoneReportViewModel = new MilestoneReportViewModel (_navigationService, milestoneStore);
                }

                return _milestoneReportViewModel;
            }
            set
            {
                _milestoneReportViewModel?.Dispose();
                _milestoneReportViewModel = value;
            }
        }

        public HelpFaqViewModel HelpFaqViewModel
        {
            get
            {
                if (_helpFaqViewModel == null)
                {
                    _helpFaqViewModel = new HelpFaqViewModel (ContainerLocator.Container.Resolve<INavigationService> ());
                }

                return _helpFaqViewModel;
            }
            set
            {
                _helpFaqViewModel?.Dispose ();
                _helpFaqViewModel = value;
            }
        }

        /// <summary>
        /// The favourites picker receives the full menu catalogue and the locator itself, so it can
        /// reach other view models cached here.
        /// </summary>
        public SelectFavoriteMenuItemsViewModel SelectFavoriteMenuItemsViewModel
        {
            get
            {
                if (_selectFavoriteMenuItemsViewModel == null)
                {
                    // Passing Main.AllMenuItems hands over the shared catalogue rather than a
                    // filtered copy, so unknown and locked items are included as the catalogue
                    // holds them.
                    _selectFavoriteMenuItemsViewModel = new SelectFavoriteMenuItemsViewModel (ContainerLocator.Container.Resolve<INavigationService> (), Main.AllMenuItems, this);
                }

                return _selectFavoriteMenuItemsViewModel;
            }
            set 
            {
                _selectFavoriteMenuItemsViewModel?.Dispose ();
                _selectFavoriteMenuItemsViewModel = value;
            }
        }

        /// <summary>
        /// The add-on purchase screen combines the marketplace service, purchase-level manager and
        /// trial service; both upgrade-offer builders below reuse this cached instance.
        /// </summary>
        public PurchaseAddOnsViewModel PurchaseAddOnsViewModel
        {
            get
            {
                if (_purchaseAddOnsViewModel == null)
                {
                    // Marketplace and purchase-level services come from GlobalServices rather than
                    // the container, while the trial service is resolved from the container.
                    _purchaseAddOnsViewModel = new PurchaseAddOnsViewModel (ContainerLocator.Container.Resolve<INavigationService> (),
                                                                      GlobalServices.MarketplaceService,
                                                                      GlobalServices.PurchaseLevelManager,
                                                                      ContainerLocator.Container.Resolve<ITrialService>());
                }

                return _purchaseAddOnsViewModel;
            }
            set
            {
                _purchaseAddOnsViewModel?.Dispose ();
                _purchaseAddOnsViewModel = value;
            }
        }

        /// <summary>
        /// Gives design-time tooling an upgrade offer with sample state, built through the same
        /// factory as runtime offers and then switched into design-time mode.
        /// </summary>
        public UpgradeOfferViewModel DesignTimeUpgradeOfferViewModel
        {
            get
            {
                if (_designTimeUpgradeOfferViewModel == null)
                {
                    // The factory reads PurchaseAddOnsViewModel, so the first read of this
                    // property also creates and caches the purchase view model.
                    _designTimeUpgradeOfferViewModel = CreateUpgradeOfferViewModel ();
                    // Design-time state is prepared once, right after creation; later reads return
                    // the prepared instance without repeating the call.
                    _designTimeUpgradeOfferViewModel.PrepDesignTimeState ();
                }

                return _designTimeUpgradeOfferViewModel;
            }
            set
            {
                _designTimeUpgradeOfferViewModel?.Dispose();
                _designTimeUpgradeOfferViewModel = value;
            }
        }

        /// <summary>
        /// Returns a new offer on every call, not a cached one, while all of them share the single
        /// cached PurchaseAddOnsViewModel.
        /// </summary>
        public UpgradeOfferViewModel CreateUpgradeOfferViewModel ()
        {
            // If PurchaseAddOnsViewModel was reset to null, the getter rebuilds it here, so offers
            // created before and after the reset hold different purchase view models.
            return new UpgradeOfferViewModel (
                ContainerLocator.Container.Resolve<INavigationService>(), PurchaseAddOnsViewModel);
        }

        /// <summary>
        /// The main settings screen receives the ConfigureBackgroundSettingsViewModel instance from
        /// this locator, so both screens work on one object.
        /// </summary>
        public MainSettingsViewModel MainSettingsViewModel
        {
            get
            {
                if (_mainSettingsViewModel == null)
                {
                    // Reading ConfigureBackgroundSettingsViewModel here creates it if needed;
                    // replacing that property later leaves this cached settings view model holding
                    // the instance it was given.
                    _mainSettingsViewModel = new MainSettingsViewModel (ContainerLocator.Container.Resolve<INavigationService> (), ConfigureBackgroundSettingsViewModel);
                }

                return _mainSettingsViewModel;
            }
            set
            {
                _mainSettingsViewModel?.Dispose ();
                _mainSettingsViewModel = value;
            }
        }

        /// <summary>
        /// Time calculation settings read and write through the family settings store.
        /// </summary>
        public TimeCalculationSettingsViewModel TimeCalculationSettingsViewModel
        {
            get
            {
                if (_timeCalculationSettingsViewModel == null)
                {
                    _timeCalculationSettingsViewModel = new TimeCalculationSettingsViewModel (ContainerLocator.Container.Resolve<INavigationService> (), 
                                                                                              ContainerLocator.Container.Resolve<IFamilySettingsStore>());
                }

                return _timeCalculationSettingsViewModel;
            }
            set
            {
                _timeCalculationSettingsViewModel?.Dispose ();
                _timeCalculationSettingsViewModel = value;
            }
        }

        public NightModeSettingsViewModel NightModeSettingsViewModel
        {
            get
            {
                if (_nightModeSettingsViewModel == null)
                {
                    _nightModeSettingsViewModel = new NightModeSettingsViewModel (ContainerLocator.Container.Resolve<INavigationService> ());
                }

                return _nightModeSettingsViewModel;
            }
            set
            {
                _nightModeSettingsViewModel?.Dispose ();
                _nightModeSettingsViewModel = value;
            }
        }

		/// <summary>
		/// The fully qualified type names keep these properties bound to the Common.PCL settings
		/// view models.
		/// </summary>
		public Common.PCL.ViewModels.Settings.Main.BackgroundSettingsViewModel BackgroundSettingsViewModel
        {
            get
            {
                if (_backgroundSettingsViewModel == null)
                {
                    _backgroundSettingsViewModel = new FenraVel.Common.PCL.ViewModels.Settings.Main.BackgroundSettingsViewModel (ContainerLocator.Container.Resolve<INavigationService> ());
                }

                return _backgroundSettingsViewModel;
            }
            set 
            {
                _backgroundSettingsViewModel?.Dispose ();
                _backgroundSettingsViewModel = value;
            }
        }

        // CONFIGURE BACKGROUND SETTINGS

        public Common.PCL.ViewModels.Settings.Main.ConfigureBackgroundSettingsViewModel ConfigureBackgroundSettingsViewModel
        {
            get
            {
                if (_configureBackgroundSettingsViewModel == null)
                {
                    _configureBackgroundSettingsViewModel = 
                        new FenraVel.Common.PCL.ViewModels.Settings.Main.ConfigureBackgroundSettingsViewModel (ContainerLocator.Container.Resolve<INavigationService> (),
                                                                                                                  ContainerLocator.Container.Resolve<IImageFileStore> ());
                }

                return _configureBackgroundSettingsViewModel;
            }
            set
            {
                _configureBackgroundSettingsViewModel?.Dispose ();
                _configureBackgroundSettingsViewModel = value;
            }
        }

        // ViewReferenceDataReportingGroups

        public ViewReferenceDataReportingGroupsViewModel ViewReferenceDataReportingGroupsViewModel
        {
            // The owner family is read on every access but used only when the instance is built,
            // so later reads ignore a change of owner until the property is reset.
            get
            {
                var f = GlobalSettings.AppSettings.OwnerOfFamily;

                if (_viewReferenceDataReportingGroupsViewModel == null)
                {
                    // Receives the locator and ContainerLocator, so the reporting-groups screen
                    // can reach cached view models and resolve further services itself.
                    _viewReferenceDataReportingGroupsViewModel = new ViewReferenceDataReportingGroupsViewModel (ContainerLocator.Container.Resolve<INavigationService> (), 
                                                                                                                this,
                                                                                                                ContainerLocator,
                                                                                                                f);
                }

                return _viewReferenceDataReportingGroupsViewModel;
            }
            set
            {
                _viewReferenceDataReportingGroupsViewModel?.Dispose ();
                _viewReferenceDataReportingGroupsViewModel = value;
            }
        }

        // EditReferenceDataReportingGroup

        public EditReferenceDataReportingGroupViewModel EditReferenceDataReportingGroupViewModel
        {
            get
            {
                if (_editReferenceDataReportingGroupViewModel == null)
                {
                    _editReferenceDataReportingGroupViewModel = 
                        new EditReferenceDataReportingGroupViewModel (ContainerLocator.Container.Resolve<INavigationService> (), ContainerLocator.Container.Resolve<IFamilySettingsStore>());
                }

                return _editReferenceDataReportingGroupViewModel;
            }
            set
            {
                _editReferenceDataReportingGroupViewModel?.Dispose ();
                _editReferenceDataReportingGroupViewModel = value;
            }
        }

        /// <summary>
        /// The join screen receives a communication service and the locator itself, giving it
        /// access to the other view models cached here.
        /// </summary>
        public JoinExistingFamilyViewModel JoinExistingFamilyViewModel
        {
            get
            {
                if (_joinExistingFamilyViewModel == null)
                {
                    _joinExistingFamilyViewModel = new JoinExistingFamilyViewModel (ContainerLocator.Container.Resolve<INavigationService> (),
                                                                                    ContainerLocator.Container.Resolve<ICommunicationService> (),
                                                                                    this);
                }

                return _joinExistingFamilyViewModel;
            }
            set
            {
                _joinExistingFamilyViewModel?.Dispose ();
                _joinExistingFamilyViewModel = value;
            }
        }

        /// <summary>
        /// Receives the locator, like the join screen, so both share the same cached view models.
        /// </summary>
        public DupChildJoinOptionsViewModel DupChildJoinOptionsViewModel
        {
            get
            {
                if (_dupChildJoinOptionsViewModel == null)
                {
                    _dupChildJoinOptionsViewModel = new DupChildJoinOptionsViewModel (ContainerLocator.Container.Resolve<INavigationService> (),
                                                                                      this);
                }

                return _dupChildJoinOptionsViewModel;
            }
            set 
            {
                _dupChildJoinOptionsViewModel?.Dispose ();
                _dupChildJoinOptionsViewModel = value; 
            }
        }

        /// <summary>
        /// Family assignment works from the purchase-level manager and stored purchase details,
        /// both resolved from the container.
        /// </summary>
        public ProFamilyAssignmentViewModel ProFamilyAssignmentViewModel
        {
            get
            {
                if (_proFamilyAssignmentViewModel == null)
                {
                    // The purchase-level manager is resolved from the container here, whereas
                    // PurchaseAddOnsViewModel takes GlobalServices.PurchaseLevelManager.
                    _proFamilyAssignmentViewModel = new ProFamilyAssignmentViewModel (ContainerLocator.Container.Resolve<INavigationService> (),
                                                                                      ContainerLocator.Container.Resolve<IPurchaseLevelManager> (),
                                                                                      ContainerLocator.Container.Resolve<IEntityStore<PurchaseDetail>> ());
                }
                return _proFamilyAssignmentViewModel;
            }
            set
            {
                _proFamilyAssignmentViewModel?.Dispose ();
                _proFamilyAssignmentViewModel = value;
            }
        }

        /// <summary>
        /// The sharing screen receives the locator so it can reach the other sharing view models
        /// cached here.
        /// </summary>
        public ManageSharingViewModel ManageSharingViewModel
        {
            get
            {
                if (_manageSharingViewModel == null)
                {
                    _manageSharingViewModel = new ManageSharingViewModel (ContainerLocator.Container.Resolve<INavigationService> (), this);
                }

                return _manageSharingViewModel;
            }
            set
            {
                _manageSharingViewModel?.Dispose ();
                _manageSharingViewModel = value;
            }
        }

        /// <summary>
        /// The invite screen is bound to one family, taken when the instance is first built.
        /// </summary>
        public InviteMemberViewModel InviteMemberViewModel
        {
            get 
            {
                if (_inviteMemberViewModel == null)
                {
                    // OwnerOfFamily must be set before the first read; its FamilyId is fixed into
                    // the instance, so switching families requires setting the property to null.
                    _inviteMemberViewModel = new InviteMemberViewModel (ContainerLocator.Container.Resolve<INavigationService> (),
                                                                        GlobalSettings.AppSettings.OwnerOfFamily.FamilyId,
                                                                        ContainerLocator.Container.Resolve<IDeepLinkingService>(),
                                                                        ContainerLocator.Container.Resolve<IDevicePermissionService>());
                }

                return _inviteMemberViewModel;
            }
            set 
            {
                _inviteMemberViewModel?.Dispose ();
                _inviteMemberViewModel = value; 
            }
        }

        public ManageMemberViewModel ManageMemberViewModel
        {
            get
            {
                if (_manageMemberViewModel == null)
                {
                    _manageMemberViewModel = new ManageMemberViewModel (ContainerLocator.Container.Resolve<INavigationService> ());
                }

                return _manageMemberViewModel;
            }
            set 
            {
                _manageMemberViewModel?.Dispose ();
                _manageMemberViewModel = value;
            }
        }

        public ManageFamilyViewModel ManageFamilyViewModel
        {
            get
            {
                if (_manageFamilyViewModel == null)
                {
                    _manageFamilyViewModel = new ManageFamilyViewModel (ContainerLocator.Container.Resolve<INavigationService> ());
                }

                return _manageFamilyViewModel;
            }
            set 
            {
                _manageFamilyViewModel?.Dispose ();
                _manageFamilyViewModel = value; 
            }
        }

        /// <summary>
        /// Marketing messages read campaign state from a generic entity store resolved from the
        /// container.
        /// </summary>
        public MarketingMessagesViewModel MarketingMessagesViewModel
        {
            get
            {
                if (_marketingMarketingMessagesViewModel == null)
                {
                    _marketingMarketingMessagesViewModel = 
                        new MarketingMessagesViewModel (ContainerLocator.Container.Resolve<INavigationService> (),
                                                        ContainerLocator.Container.Resolve<IEntityStore<MarketingCampaignState>> ());
                }

                return _marketingMarketingMessagesViewModel;
            }
            set 
            {
                _marketingMarketingMessagesViewModel?.Dispose ();
                _marketingMarketingMessagesViewModel = value; 
            }
        }


        /// <summary>
        /// The migration screen receives the update manager, which it uses for moving pumping data
        /// into a family.
        /// </summary>
        public MigrateUnassignedPumpingToFamilyViewModel MigrateUnassignedPumpingToFamilyViewModel
        {
            get
            {
                if (_migrateUnassignedPumpingToFamilyViewModel == null)
                {
                    _migrateUnassignedPumpingToFamilyViewModel = new MigrateUnassignedPumpingToFamilyViewModel (ContainerLocator.Container.Resolve<INavigationService> (),
                                                                                                                ContainerLocator.Container.Resolve<IUpdateManager> ());
                }

                return _migrateUnassignedPumpingToFamilyViewModel;
            }
            set 
            {
                _migrateUnassignedPumpingToFamilyViewModel?.Dispose ();
                _migrateUnassignedPumpingToFamilyViewModel = value;
            }
        }

		#region ReferenceData

		/// <summary>
		/// Has no setter, so one ReferenceDataViewModels instance lives for the locator's lifetime
		/// and nothing here disposes it.
		/// </summary>
		public ReferenceDataViewModels ReferenceDataViewModels
		{
            get
            {
                if (_referenceDataViewModels == null)
                {
                    // Receives ContainerLocator itself, so the reference-data group can resolve
                    // its own services as needed.
                    _referenceDataViewModels = new ReferenceDataViewModels(ContainerLocator, ContainerLocator.Container.Resolve<INavigationService>()); 
                }

                return _referenceDataViewModels;
            }
        }

		#endregion

		/// <summary>
		/// A single command instance is created on first read and reused by every menu binding.
		/// </summary>
		public RelayCommand<Models.Setting.MenuItem> ExecuteMenuItem
		{
            get
            {
                if (_executeMenuItem == null)
                {
                    // The lambda discards the Task returned by ExecuteMenuItemAsync; the command
                    // does not await it, so it returns as soon as that method reaches its first
                    // await.
                    _executeMenuItem = new RelayCommand<Models.Setting.MenuItem> (menuItem => ExecuteMenuItemAsync (menuItem));
                }

                return _executeMenuItem;
            }
        }

        /// <summary>
        /// Runs a menu item's action and then its navigation; an item may have either or both.
        /// menuItem must not be null, since its members are read without a check.
        /// </summary>
        public async Task ExecuteMenuItemAsync (Models.Setting.MenuItem menuItem)
        {
            // The action runs first and synchronously, so any state it sets is in place before
            // navigation starts; a null action is skipped.
            menuItem.MenuItemAction?.Invoke();

            // Navigation happens only for a non-empty page key; for example, an item with an
            // action and an empty GoToPage runs the action and returns.
            if (!string.IsNullOrEmpty(menuItem.GoToPage))
            {
                await _navigationService.NavigateToAsync(menuItem.GoToPage).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Builds a new settings object on each call from the currently selected child, so two
        /// callers at different times can get different scopes.
        /// </summary>
        ChildActivityStoreSettings GetCurrentChildActivityStoreSettings ()
        {
            // SelectedChild must be set before this is called; its ChildId and FamilyId become the
            // scope of every child store resolved with these settings.
            var s = new ChildActivityStoreSettings (GlobalSettings.AppSettings.SelectedChild.ChildId, GlobalSettings.AppSettings.SelectedChild.FamilyId);
            return s;
        }

        /// <summary>
        /// Static, so one container is shared by all locator instances; it is created on first read
        /// and never replaced.
        /// </summary>
        public static InProcessActivityContainer InProcessActivityContainer
        {
            get
            {
                if (_inProcessActivityContainer == null)
                {
                    _inProcessActivityContainer = new InProcessActivityContainer ();
                }

                return _inProcessActivityContainer;
            }
        }

        /// <summary>
        /// Waits until a network is available and a sync can be claimed, then runs initial syncing
        /// through the long-running task service. A caller that arrives while another caller is
        /// still waiting returns at once without syncing.
        /// </summary>
        public static async Task CheckAndPeformInitialSyncingAsync (bool displayError = false, bool doNotSyncActivityData = false)
        {
            // Demo builds never sync, so none of the checks or waits below run.
            if (GlobalSettings.IsDemoVersion)
            {
                return;
            }

            // pre-check
            if (displayError)
            {
                // A missing device-info service is treated the same as no network; the null test
                // comes first so the property is never read on a null service.
                if (GlobalServices.DeviceInfoService == null || !GlobalServices.DeviceInfoService.IsNetworkAvailable)
                {
                    // With displayError set, the user is told there is no network and the method
                    // returns at once instead of polling, so only quiet callers wait.
                    GlobalServices.NotificationService.DisplayMessage(Locale_MainSettings.Notification_NoNetworkAvailable_Message,
                                                   Locale_MainSettings.Notification_NoNetworkAvailable_Caption);
                    return;
                }
            }

            // Generics code for waiting while starting the app
            if (!_isWaitingToCheckAndPeformInitialSyncing)
            {
                // Polls every 500 ms; TryClaimSync is evaluated last, so a claim is attempted only
                // once the service exists and reports a network. For example, if the network
                // returns after 1.2 s, checks at 0, 0.5 and 1.0 s fail and the check at 1.5 s
                // proceeds.
                while (GlobalServices.DeviceInfoService == null || !GlobalServices.DeviceInfoService.IsNetworkAvailable || !TryClaimSync())
                {
                    // The waiting flag is set only when the first check fails, so a caller whose
                    // conditions pass immediately never sets it.
                    _isWaitingToCheckAndPeformInitialSyncing = true;
                    await Task.Delay(500).ConfigureAwait(false);
                }
            }
            else
            {
                // Reached when another caller is already polling; this call ends without waiting
                // for that caller's sync to finish.
                return;
            }
            // The flag is cleared before handing off, so a later caller can start its own wait
            // while this sync runs.
            _isWaitingToCheckAndPeformInitialSyncing = false;

            // this is your existing code for going to sync server
            await GlobalServices.LongRunningTaskService.Run (CheckAndPerformInitialSyncing_LongRunningLogic (displayError, 
                                                                                                             doNotSyncActivityData)).ConfigureAwait(false);
        }

        /// <summary>
        /// Wraps the sync in a task for the long-running task service, passing both flags through
        /// unchanged.
        /// </summary>
        static async Task CheckAndPerformInitialSyncing_LongRunningLogic (bool displayError, bool doNotSyncActivityData)
        {
            await CheckAndPerformInitialSyncing(displayError, doNotSyncActivityData).ConfigureAwait(false);
        }

        /// <summary>
        /// Shows a sync failure to the user under the generic error caption.
        /// </summary>
        static void DisplaySyncError (Exception ex)
        {
            // Prefers the inner exception's message, one level deep only; for example, a wrapper
            // whose inner exception says "timeout" displays "timeout" rather than the wrapper's
            // own text.
            var error = ex.InnerException != null ? ex.InnerException.Message : ex.Message;

            GlobalServices.NotificationService.DisplayMessage(error, Locale_Main.GenericErrorOccurred_NotificationCaption);
        }

        /// <summary>
        /// Sends device info unless this is a demo build or a sync is already running. The busy
        /// flag brackets the call and is reset even if CreateUpdateDeviceInfo throws.
        /// </summary>
        public static async Task SyncDeviceInfoAsync ()
        {
            if (GlobalSettings.IsDemoVersion)
            {
                return;
            }

            // A refused claim returns before the busy flag is touched, so the flag stays in
            // whatever state another sync left it.
            if (!TryClaimSync())
            {
                return;
            }

            // The flag is raised only after the claim succeeds, which ties its true state to this
            // method holding the sync.
            SetIsBusySyncingFlag(true);
            try
            {
                await CreateUpdateDeviceInfo ().ConfigureAwait(false);
            }
            finally
            {
                SetIsBusySyncingFlag(false);
            }
        }
	}
}
