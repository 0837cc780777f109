/*
 * Keeps app-wide and per-child user preferences in memory on top of a key-value settings store.
 * Each value is loaded the first time its property is read, and each set writes through to the
 * store. Most setters skip unchanged values and raise a property-changed notification. Selection
 * runs from the user account to the selected family to the selected child, and per-child lists are
 * stored under keys that include that child's id, so changing the child clears those caches. When
 * a store is attached, a background task preloads most values in parallel and then sets
 * IsStartUpDataPrepped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.PCL.Models.Enums.Setting;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.Contracts.Services.DeviceInfo;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.Marketing;
using FenraVel.Models.Enums.NightMode;
using FenraVel.Models.Enums.Setting;
using FenraVel.Models.Enums.Setting.Background;
using FenraVel.Models.Enums.Setting.Sharing;
using FenraVel.Models.Setting.Background;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Models.Setting.Reporting;

namespace FenraVel.Models.Setting
{
    /// <summary>
    /// Cache convention used throughout: a null nullable field, an Unknown enum value or a separate
    /// loaded flag means "not read from the store yet". A getter that finds nothing stored fills in
    /// a default, and in most cases caches it without writing it back, so the store stays empty
    /// until a setter runs.
    /// </summary>
    public class ApplicationSettings : CustomModelBase
    {
        #region Private Constants
        #region Night Mode Keys
        private const string NightModeSettingsKey = "NightModeSettings";

        #endregion
        #region Background Mode Keys
        /// <summary>
        /// These file names are public, so they can be read outside this class. The day and night
        /// defaults feed CreateDefaultBackgroundSetting, which uses each one as both the relative
        /// and the actual image path.
        /// </summary>
        public const string OriginalBackImageRelativeImagePath = "bgOriginalBackImage.png";
        public const string DefaultDayImageRelativeImagePath = "bggiraffelight.png";
        public const string DefaultNightImageRelativeImagePath = "bggalaxystarsnightsky.png";
        public const string OnboardingDefaultDayImageRelativeImagePath = "bgbedroomcalm.png";
        public const string OnboardingDefaultNightImageRelativeImagePath = "bggalaxystarsnightsky.png";
        private const string BackgroundSettingsKey = "BackgroundSettings";

        #endregion
        #region Share
        private const string ShareSettingsKey = "ShareSettings";

        #endregion
        #region Main Settings
        /// <summary>
        /// Keys in this section are fixed names. Per-child settings build their key from a prefix
        /// plus the child's id instead. For a child id G that gives "FavoriteMenuItemParts-G",
        /// "GlanceSortingMenuItemParts-G" and "ActivitySummarySettingsG", so each child keeps its
        /// own copy.
        /// </summary>
        private const string UserAccountKey = "UserAccount";
        private const string SelectedFamilyIdKey = "SelectedFamilyId";
        private const string SelectedChildIdKey = "SelectedChildId";
        private const string DeviceInfoKey = "DeviceInfo";
        private const string LastPolicyVersionAcceptedKey = "LastPolicyVersionAccepted";
        private const string LastRegisteredPushNotificationChannelKey = "LastRegisteredPushNotificationChannel";
        private const string LastRegisteredPushNotificationChannelOnKey = "LastRegisteredPushNotificationChannelOn";

        #endregion
        #region Marketing Keys

        private const string MarketingAnalyticsKey = "MarketingAnalytics";
        private const string AppOpenAdSettingsKey = "AppOpenAdSettings";
        private const string RecordedActivitiesCountKey = "RecordedActivitiesCount";
        private const string NextPromptForFeedbackAtKey = "NextPromptForFeedbackAt";
        private const string LastFeedbackActionKey = "LastFeedbackAction";

        #endregion
        #region GlanceKeys
        private const string GlanceItemDetailActionKey = "GlanceItemDetailAction";
        private const string HasGlanceItemBeenTappedKey = "HasGlanceItemBeenTapped";
        private const string HasJournalItemBeenTappedKey = "HasJournalItemBeenTapped";
        private const string HasStatSummaryItemBeenTappedKey = "HasStatSummaryItemBeenTapped";
        private const string DisplayStatsSleepingDailyNapWindowKey = "DisplayStatsSleepingDailyNapWindow";
        private const string DisplayStatsSleepingDailyTotalWindowKey = "DisplayStatsSleepingDailyTotalWindow";
        private const string WasPromptedToUpdateForMultipleBottleContentsKey = "WasPromptedToUpdateForMultipleBottleContents";

        #endregion
        #region Display Keys
        private const string DisplayInProcessActivityNotificationKey = "DisplayInProcessActivityNotification";
        #endregion
        #region New Activity Keys
        private const string MainPageTabToNavigateStartupKey = "MainPageTabToNavigateStartup";
        private const string ShowAllFeedingsGlanceItemKey = "ShowAllFeedingsGlanceItem";
        private const string IncludePartialSleepSessionsInGlanceKey = "IncludePartialSleepSessionsInGlance";
        private const string ShowAwakeWindowDetailsInGlanceKey = "ShowAwakeWindowDetailsInGlance";
        private const string DefaultSupplementValuesOnNewActivityKey = "DefaultSupplementValuesOnNewActivity";
        private const string DefaultIllnessMedicationValuesOnNewActivityKey = "DefaultIllnessMedicationValuesOnNewActivity";

        #endregion
        #region Prompts Keys
        private const string ShowBreastFeedingLastSessionLengthInAddNewKey = "DisplayBreastFeedingLastSessionLengthInAddNew";
        private const string UseDefaultTimePickerIntervalKey = "UseDefaultTimePickerInterval";
        private const string ActivitiesToHideMoodKey = "ActivitiesToHideMood";
        private const string ActivitiesToKeepScreenOnKey = "ActivitiesToKeepScreenOn";
        private const string IsPumpingMigrationRequiredKey = "IsPumpingMigrationRequired";
        private const string MigratePumpingToFamilyIdKey = "MigratePumpingToFamilyId";
        private const string IsBreastFeedingIntervalEnabledKey = "IsBreastFeedingIntervalEnabled";
        private const string ShouldPromptToEnableBreastFeedingIntervalKey = "ShouldPromptToEnableBreastFeedingInterval";
        private const string ShouldPromptToDisplayContactUsKey = "ShouldPromptToDisplayContactUs";
        private const string ShouldPromptToDisplaySharingKey = "ShouldPromptToDisplaySharing";
        private const string ShouldPromptToRecordSecondTypeOfActivityKey = "ShouldPromptToRecordSecondTypeOfActivity";
        private const string MainPageActivitiesToExcludeKey = "MainPageActivitiesToExclude";
        private const string DisplayUpgradeToProAdNextOccurrencesKey = "DisplayUpgradeToProAdNextOccurrences";
        private const string DoNotPromptForLiveEventsKey = "DoNotPromptForLiveEvents";

        #endregion
        #region Date Time Kind Keys
        /// <summary>
        /// One stored list of "familyId|typeName" strings holds every flag, rather than one key per
        /// type; see GetLookupKeepForLoadDefaultDataForReferenceData for how an entry is built.
        /// </summary>
        private const string LoadDefaultDataForReferenceDataTypeKey = "LoadDefaultDataForReferenceDataType";

        #endregion
        #region Font Keys
        private const string TrackAttributionInfoKey = "TrackAttributionInfo";
        private const string UseSystemDefaultFontsKey = "UseSystemDefaultFonts";

        #endregion
        #region Onboarding Glance Keys
        private const string DisplayMainPageWelcomePromptGlanceKey = "DisplayMainPageWelcomeGlance";
        private const string DisplayMainPageWelcomePromptJournalKey = "DisplayMainPageWelcomePromptJournal";
        private const string DisplayMainPageWelcomePromptStatsKey = "DisplayMainPageWelcomePromptStats";

        #endregion

        #endregion
        #region Private Fields
        /// <summary>
        /// When true, InitApplicationSettingsStore only swaps the store and skips the background
        /// preload. Fields that only the preload fills, such as fonts, tip messages and
        /// presentation mode, then keep their initial values.
        /// </summary>
        private readonly bool _isRunningFromTest;
        /// <summary>
        /// Starts true so the first InitApplicationSettingsStore call, made from the constructor,
        /// skips the cache reset; from then on it is false, so every later call resets.
        /// </summary>
        private bool _isFirstLoad = true;

        private readonly IDeviceInfoService _deviceInfoService;
        private readonly IAnalytics _analytics;

        /// <summary>
        /// Null means not loaded yet. Once filled, the value is not read from the store again until
        /// InitApplicationSettingsStore clears it.
        /// </summary>
        private bool? _trackAttributionInfo;

        private List<MenuItemPart> _favoriteMenuItemParts;
        private List<MenuItemPart> _glanceSortingMenuItemParts;
        private List<MenuItemPart> _statsSortingMenuItemParts;

        private ActivitySummarySettings _activitySummarySettings;
        private User _userAccount;
        private Family _selectedFamily;
        private Child _selectedChild;

        private short? _lastPolicyVersionAccepted;

        private ShareSettings _shareSettings;

        private NightModeSettings _nightModeSettings;
        private Dictionary<Guid, BackgroundSettings> _backgroundSettings;

        /// <summary>
        /// Serialises SetNeedsToLoadDefaultDataForReferenceDataType. The field is readonly, so the
        /// reset loop in InitApplicationSettingsStore skips it and the same lock object survives a
        /// store swap.
        /// </summary>
        private readonly object _defaultDataForReferenceDataTypeLockObject = new object();
        private List<string> _loadDefaultDataForReferenceDataTypeList;

        /// <summary>
        /// Plain fields like these two, and the tip, presentation-mode, pumping-reminder and
        /// live-event fields below, have no lazy getter. Only the startup preload reads them from
        /// the store, and their setters save them.
        /// </summary>
        private bool _useDefaultSystemFonts;
        private bool _defaultBottleFeedingValuesOnNewActivity;

        private bool? _isBreastFeedingIntervalEnabled;
        private bool? _shouldPromptToEnableBreastFeedingInterval;
        private bool? _shouldPromptToDisplayContactUs;
        private bool? _shouldPromptToDisplaySharing;
        private bool? _shouldPromptToRecordSecondTypeOfActivity;
        private bool? _defaultSupplementValuesOnNewActivity;
        private bool? _defaultIllnessMedicationValuesOnNewActivity;

        private List<ValidMenuItems> _activitiesToHideMood;
        private List<ValidMenuItems> _activitiesToKeepScreenOn;
        private bool? _displayBreastFeedingLastSessionLengthInAddNew;
        private bool? _displayStatsSleepingDailyNapWindow;
        private bool? _displayStatsSleepingDailyTotalWindow;
        private bool _doNotDisplayTipMessages;
        private bool? _displayInProcessActivityNotification;
        private bool _isInPresentationMode;
        /// <summary>
        /// Starts true, so the time picker uses the default interval until the preload runs. The
        /// preload also falls back to true when nothing is stored.
        /// </summary>
        private bool _useDefaultTimePickerInterval = true;
        private int? _lastPumpingSoundReminderAfterInMinutes;
        private MainPageTabTypeEnum _mainPageTabToNavigateStartup;
        private MainPageTabTypeEnum _mainPageTabToNavigateOnAddNewActivity;
        private bool? _showAllFeedingsGlanceItem;
        private bool? _includePartialSleepSessionsInGlance;
        private bool? _showAwakeWindowDetailsInGlance;
        private GlanceItemDetailActionEnum _glanceItemDetailAction;
        private List<ValidMenuItems> _mainPageActivitiesToExclude;

        private bool? _hasGlanceItemBeenTapped;
        private bool? _hasJournalItemBeenTapped;
        private bool? _hasStatSummaryItemBeenTapped;
        private bool? _displayMainPageWelcomeGlance;
        private bool? _displayMainPageWelcomeJournal;
        private bool? _displayMainPageWelcomeStats;
        private bool? _wasPromptedToUpdateForMultipleBottleContents;
        private DateTime? _lastPromptedForAppReview;

        private MarketingAnalytics _marketingAnalytics;
        private int? _activitiesRecordedCount;
        /// <summary>
        /// A separate flag is needed because null is a real stored value for the next prompt date,
        /// so a null cache alone cannot mean "not loaded".
        /// </summary>
        private bool _nextPromptForFeedbackLoaded;
        private DateTime? _nextPromptForFeedbackAt;
        private FeedbackActionEnum? _lastFeedbackAction;
        private Dictionary<string, DateTime> _displayUpgradeToProAdNextOccurrences;
        private bool _doNotPromptForLiveEvents;
        private DeviceInfo _deviceInfo;
        private string _lastRegisteredPushNotificationChannel;
        private DateTime? _lastRegisteredPushNotificationChannelOn;
        private bool? _isPumpingMigrationRequired;
        private Guid? _migratePumpingToFamilyId;

        private decimal? _dbVersion;
        /// <summary>
        /// Runtime-only state that is never written to the store.
        /// </summary>
        private bool _isBusySyncing;
        private AppOpenAdSettings _appOpenAdSettings;

        #endregion
        #region Public Properties
        /// <summary>
        /// The background preload sets this after its parallel phase and again in its finally
        /// block, so it becomes true even when loading throws. Nothing in this class sets it when
        /// running from tests.
        /// </summary>
        public bool IsStartUpDataPrepped { get; set; }
        public IApplicationSettingsStore ApplicationSettingsStore { get; private set; }
        #endregion
        /// <summary>
        /// The services are stored before InitApplicationSettingsStore runs because the preload it
        /// starts uses _deviceInfoService for night mode defaults and _analytics for error
        /// reporting.
        /// </summary>
        public ApplicationSettings(IApplicationSettingsStore applicationSettingsStore, 
                                   IDeviceInfoService deviceInfoService,
                                   IAnalytics analytics,
                                   bool isRunningFromTest = false)
        {
            _deviceInfoService = deviceInfoService;
            _analytics = analytics;
            _isRunningFromTest = isRunningFromTest;
            InitApplicationSettingsStore(applicationSettingsStore);
        }

        /// <summary>
        /// Attaches a store and, unless running from tests, warms the caches on a thread-pool task.
        /// The call returns before loading finishes; IsStartUpDataPrepped tells readers when the
        /// first phase is done. A second call with another store first empties the caches, so
        /// values come from the new store.
        /// </summary>
        public void InitApplicationSettingsStore(IApplicationSettingsStore applicationSettingsStore)
        {
            if (this._isFirstLoad == false)
            {
                // A second call clears every cached field whose name starts with an underscore,
                // except the readonly ones, so the lazy getters below read again from the
                // new store instead of returning values cached from the old one.
                foreach (var field in GetType().GetRuntimeFields().Where(p => p.Name.StartsWith("_")))
                {
                    if (field.Name == "_deviceInfoService" || field.IsInitOnly)
                        continue;

                    field.SetValue(this, null);
                }
            }

            this._isFirstLoad = false;
            this.ApplicationSettingsStore = applicationSettingsStore;

            if (_isRunningFromTest)
                return;

            // Reading a property is what loads it. The local variables below are discarded and
            // exist only to trigger the lazy getters.
            Task.Run(() =>
            {
                try
                {
                    // SelectedChild is read first, on its own, because it loads UserAccount and
                    // SelectedFamily along the way. The per-child properties in the parallel batch
                    // then find the child already cached instead of each resolving it at the same
                    // moment.
                    var child = SelectedChild;
                    // Parallel.Invoke blocks until every action has finished. An exception from
                    // any action comes out as an AggregateException and lands in the catch below,
                    // which skips the second batch.
                    Parallel.Invoke(new List<Action>
                    {
                        () => { 
                            var account = UserAccount;
                        },
                        () => { 
                            var family = SelectedFamily;
                        },
                        () => { 
                            var nightModeSettings = NightModeSettings;
                        },
                        () => { 
                            var lastPolicyVersionAccepted = LastPolicyVersionAccepted;
                        },
                        () => { 
                            var dbVersion = DBVersion;
                        },
                        () => { 
                            var shareSettings = ShareSettings;
                        },
                        () => { 
                            var memberOfFamilies = MemberOfFamilies;
                        },
                        () => { 
                            var backgroundSettings = BackgroundSettings;
                        },
                        () => { 
                            var deviceInfo = DeviceInfo;
                        },
                        () => { 
                            var trackAttributionInfo = TrackAttributionInfo;
                        },
                        () => { 
                            var mainPageTabToNavigateOnStartup = MainPageTabToNavigateOnStartup;
                        },
                        () => { 
                            var favoriteMenuItemParts = FavoriteMenuItemParts;
                        },
                        () => { 
                            var glanceSortingMenuItemParts = GlanceSortingMenuItemParts;
                        },
                        () => { 
                            var statsSortingMenuItemParts = StatsSortingMenuItemParts;
                        },
                        () => { 
                            var mainPageActivitiesToExclude = MainPageActivitiesToExclude;
                        },
                        () => { 
                            var displayMainPageWelcomeGlance = DisplayMainPageWelcomeGlance;
                        },
                        () => { 
                            var displayMainPageWelcomeJournal = DisplayMainPageWelcomeJournal;
                        },
                        () => { 
                            var displayMainPageWelcomeStats = DisplayMainPageWelcomeStats;
                        },
                        () => { 
                            var appOpenAdSettings = AppOpenAdSettings;
                        },
                        () => { 
                            var marketingAnalytics = MarketingAnalytics;
                        },
                        () => { 
                            var hasJournalItemBeenTapped = HasJournalItemBeenTapped;
                        },
                        () => { 
                            var hasGlanceItemBeenTapped = HasGlanceItemBeenTapped;
                        },
                        () => { 
                            var hasStatSummaryItemBeenTapped = HasStatSummaryItemBeenTapped;
                        },
                        () => { 
                            var shouldPromptToDisplayContactUs = ShouldPromptToDisplayContactUs;
                        },
                        () => { 
                            var shouldPromptToDisplaySharing = ShouldPromptToDisplaySharing;
                        },
                        () => { 
                            var shouldPromptToRecordSecondTypeOfActivity = ShouldPromptToRecordSecondTypeOfActivity;
                        },
                        () => { 
                            var wasPromptedToUpdateForMultipleBottleContents = WasPromptedToUpdateForMultipleBottleContents;
                        },
                        () => { 
                            var activitySummarySettings = ActivitySummarySettings;
                        },
                        () => { 
                            var activitiesToHideMood = ActivitiesToHideMood;
                        },
                        () => { 
                            var displayInProcessActivityNotification = DisplayInProcessActivityNotification;
                        },
                        () => { 
                            // These two fields have no lazy getter, so this is the only place they
                            // are read from the store. A missing time picker value falls back to
                            // true, matching the field's initial value.
                            _useDefaultSystemFonts = ApplicationSettingsStore.LoadSettings<bool>(UseSystemDefaultFontsKey);
                        },
                        () => { 
                            _useDefaultTimePickerInterval = ApplicationSettingsStore.LoadSettings<bool?>(UseDefaultTimePickerIntervalKey) ?? true;
                        }
                    }.ToArray());

                    // The flag is raised before the second batch, so waiting code can go on while
                    // the remaining settings are still being loaded one by one on this task.
                    IsStartUpDataPrepped = true;

                    var mainPageTabToNavigateOnAddNewActivity = MainPageTabToNavigateOnAddNewActivity;
                    var shouldPromptToEnableBreastFeedingInterval = ShouldPromptToEnableBreastFeedingInterval;
                    var displayBreastFeedingLastSessionLengthInAddNew = DisplayBreastFeedingLastSessionLengthInAddNew;
                    var activitiesToKeepScreenOn = ActivitiesToKeepScreenOn;

                    var isBreastFeedingIntervalEnabled = IsBreastFeedingIntervalEnabled;
                    // More non-lazy fields. The literal keys here must match the strings their
                    // setters save under, or the stored values would never be read back.
                    _defaultBottleFeedingValuesOnNewActivity = ApplicationSettingsStore.LoadSettings<bool>("DefaultBottleFeedingValuesOnNewActivity");
                    _doNotDisplayTipMessages = ApplicationSettingsStore.LoadSettings<bool>("DoNotDisplayTipMessages");
                    _isInPresentationMode = ApplicationSettingsStore.LoadSettings<bool>("IsInPresentationMode");
                    _lastPumpingSoundReminderAfterInMinutes = ApplicationSettingsStore.LoadSettings<int?>("LastPumpingSoundReminderAfterInMinutes");
                    _doNotPromptForLiveEvents = ApplicationSettingsStore.LoadSettings<bool>(DoNotPromptForLiveEventsKey);

                    var glanceDetailAction = GlanceItemDetailAction;
                    var defaultSupplementValues = DefaultSupplementValuesOnNewActivity;
                    var loadDefaultDataTypeList = LoadDefaultDataForReferenceDataTypeList;
                    var defaultIllnessMedicationValues = DefaultIllnessMedicationValuesOnNewActivity;
                    var showAllFeedingsGlanceItem = ShowAllFeedingsGlanceItem;
                    var showAwakeWindowDetails = ShowAwakeWindowDetailsInGlance;
                    var includePartialSleepSessions = IncludePartialSleepSessionsInGlance;
                    var displayUpgradeToProAdNextOccurrences = DisplayUpgradeToProAdNextOccurrences;
                    var displayStatsSleepingDailyNapWindow = DisplayStatsSleepingDailyNapWindow;
                    var displayStatsSleepingDailyTotalWindow = DisplayStatsSleepingDailyTotalWindow;
                }
                catch (Exception e)
                {
                    // A failure stops the rest of the preload. Lazy values not yet loaded are then
                    // read on first access; the non-lazy fields keep their initial values.
                    Debugger.Break();
                    _analytics.TrackError(e, "method", "InitApplicationSettingsStore", true);
                }
                finally
                {
                    // Set again in finally so that code waiting on the flag is released even after
                    // an exception.
                    IsStartUpDataPrepped = true;
                }

            });
        }
        #region Settings

        /// <summary>
        /// A missing stored value defaults to true, which is cached but not saved. The setter
        /// compares a bool with the nullable cache, and null never equals a bool, so a write made
        /// before any read always saves.
        /// </summary>
        public bool TrackAttributionInfo
        {
            get
            {
                if (_trackAttributionInfo == null)
                {
                    _trackAttributionInfo = ApplicationSettingsStore.LoadSettings<bool?>(TrackAttributionInfoKey);
                    
                    if (_trackAttributionInfo == null)
                    {
                        _trackAttributionInfo = true;
                    }
                }

                return _trackAttributionInfo.Value;
            }
            set
            {
                if (_trackAttributionInfo == value) return;

                ApplicationSettingsStore.SaveSettings(TrackAttributionInfoKey, value);
                _trackAttributionInfo = value;
                RaisePropertyChanged(TrackAttributionInfoKey);
            }
        }

        /// <summary>
        /// Per-child list stored under the selected child's id. The getter returns null when no
        /// child is selected, and an empty list when the child has nothing stored. The setter saves
        /// through SaveFavoriteMenuItemPartsForChild, so it needs a selected child.
        /// </summary>
        public List<MenuItemPart> FavoriteMenuItemParts
        {
            get
            {
                if (_favoriteMenuItemParts == null && SelectedChild != null)
                {
                    _favoriteMenuItemParts = ApplicationSettingsStore.LoadSettings<List<MenuItemPart>>($"FavoriteMenuItemParts-{SelectedChild.ChildId}");
                    if (_favoriteMenuItemParts == null)
                    {
                        _favoriteMenuItemParts = new List<MenuItemPart>();
                    }
                }

                return _favoriteMenuItemParts;
            }
            set
            {
                SaveFavoriteMenuItemPartsForChild(SelectedChild, value);
                _favoriteMenuItemParts = value;
                RaisePropertyChanged("FavoriteMenuItemParts");
            }
        }

        /// <summary>
        /// Writes under the given child's key without touching the cached list, so it can save
        /// favourites for a child other than the selected one. child must be non-null because its
        /// ChildId is read.
        /// </summary>
        public void SaveFavoriteMenuItemPartsForChild(Child child, List<MenuItemPart> menuItemParts)
        {
            ApplicationSettingsStore.SaveSettings($"FavoriteMenuItemParts-{child.ChildId}", menuItemParts);
        }

        /// <summary>
        /// Per-child rank list for the glance view. With nothing stored, the default ranks eleven
        /// items, from AllFeedings at 1 to Illness at 11. The default is cached but not saved until
        /// the setter runs, and the setter also builds its key from SelectedChild.
        /// </summary>
        public List<MenuItemPart> GlanceSortingMenuItemParts
        {
            get
            {
                if (_glanceSortingMenuItemParts == null && SelectedChild != null)
                {
                    _glanceSortingMenuItemParts = ApplicationSettingsStore.LoadSettings<List<MenuItemPart>>($"GlanceSortingMenuItemParts-{SelectedChild.ChildId}");
                    if (_glanceSortingMenuItemParts == null)
                    {
                        _glanceSortingMenuItemParts = new List<MenuItemPart>
                        {
                            new MenuItemPart {MenuItemId = ValidMenuItems.AllFeedings, Rank = 1},
                            new MenuItemPart {MenuItemId = ValidMenuItems.BreastFeeding, Rank = 2},
                            new MenuItemPart {MenuItemId = ValidMenuItems.BottleFeeding, Rank = 3},
                            new MenuItemPart {MenuItemId = ValidMenuItems.Diaper, Rank = 4},
                            new MenuItemPart {MenuItemId = ValidMenuItems.SolidFoodFeeding, Rank = 5},
                            new MenuItemPart {MenuItemId = ValidMenuItems.Pumping, Rank = 6},
                            new MenuItemPart {MenuItemId = ValidMenuItems.Sleeping, Rank = 7},
                            new MenuItemPart {MenuItemId = ValidMenuItems.TummyTime, Rank = 8},
                            new MenuItemPart {MenuItemId = ValidMenuItems.Supplement, Rank = 9},
                            new MenuItemPart {MenuItemId = ValidMenuItems.Playtime, Rank = 10},
                            new MenuItemPart {MenuItemId = ValidMenuItems.Illness, Rank = 11},
                        };
                    }
                }

                return _glanceSortingMenuItemParts;
            }
            set
            {
                ApplicationSettingsStore.SaveSettings($"GlanceSortingMenuItemParts-{SelectedChild.ChildId}", value);
                _glanceSortingMenuItemParts = value;
                RaisePropertyChanged("GlanceSortingMenuItemParts");
            }
        }

        /// <summary>
        /// Same pattern as the glance list, with eight defaults from BreastFeeding at rank 1 to
        /// Playtime at rank 8. AllFeedings, Supplement and Illness are not in this default list.
        /// </summary>
        public List<MenuItemPart> StatsSortingMenuItemParts
        {
            get
            {
                if (_statsSortingMenuItemParts == null && SelectedChild != null)
                {
                    _statsSortingMenuItemParts = ApplicationSettingsStore.LoadSettings<List<MenuItemPart>>($"StatsSortingMenuItemParts-{SelectedChild.ChildId}");
                    if (_statsSortingMenuItemParts == null)
                    {
                        _statsSortingMenuItemParts = new List<MenuItemPart>
                        {
                            new MenuItemPart {MenuItemId = ValidMenuItems.BreastFeeding, Rank = 1},
                            new MenuItemPart {MenuItemId = ValidMenuItems.BottleFeeding, Rank = 2},
                            new MenuItemPart {MenuItemId = ValidMenuItems.Diaper, Rank = 3},
                            new MenuItemPart {MenuItemId = ValidMenuItems.SolidFoodFeeding, Rank = 4},
                            new MenuItemPart {MenuItemId = ValidMenuItems.Pumping, Rank = 5},
                            new MenuItemPart {MenuItemId = ValidMenuItems.Sleeping, Rank = 6},
                            new MenuItemPart {MenuItemId = ValidMenuItems.TummyTime, Rank = 7},
                            new MenuItemPart {MenuItemId = ValidMenuItems.Playtime, Rank = 8}
                        };
                    }
                }

                return _statsSortingMenuItemParts;
            }
            set
            {
                ApplicationSettingsStore.SaveSettings($"StatsSortingMenuItemParts-{SelectedChild.ChildId}", value);
                _statsSortingMenuItemParts = value;
                RaisePropertyChanged("StatsSortingMenuItemParts");
            }
        }

        /// <summary>
        /// The key is the prefix followed directly by the child id, with no separator. A missing
        /// value gives a new instance with every flag switched on through SetAllTrue; it is cached,
        /// not saved.
        /// </summary>
        public ActivitySummarySettings ActivitySummarySettings
        {
            get
            {
                if (_activitySummarySettings == null && SelectedChild != null)
                {
                    _activitySummarySettings = ApplicationSettingsStore.LoadSettings<ActivitySummarySettings>("ActivitySummarySettings" + SelectedChild.ChildId);
                    if (_activitySummarySettings == null)
                    {
                        _activitySummarySettings = new ActivitySummarySettings();
                        _activitySummarySettings.SetAllTrue();
                    }
                }

                return _activitySummarySettings;
            }
            set
            {
                ApplicationSettingsStore.SaveSettings("ActivitySummarySettings" + SelectedChild.ChildId, value);
                _activitySummarySettings = value;
                RaisePropertyChanged("ActivitySummarySettings");
            }
        }

        /// <summary>
        /// Never returns null after a read, because a missing stored account becomes an empty User.
        /// SelectedFamily, OwnerOfFamily, MemberOfFamilies and the id lookups all work from this
        /// account's Families collection.
        /// </summary>
        public User UserAccount
        {
            get
            {
                if (_userAccount == null)
                {
                    var userAccount = ApplicationSettingsStore.LoadSettings<User>(UserAccountKey);
                    if (userAccount == null)
                    {
                        userAccount = new User();
                    }
                    // At start the preload and the UI thread can both get here: only the first copy is
                    // kept, so the selected family and child are always taken from the account.
                    Interlocked.CompareExchange(ref _userAccount, userAccount, null);
                }
                return _userAccount;
            }
            set
            {
                ApplicationSettingsStore.SaveSettings(UserAccountKey, value);
                _userAccount = value;
                RaisePropertyChanged(UserAccountKey);
            }
        }

        /// <summary>
        /// Saves the cached account object as it stands, for callers that changed it in place. It
        /// does not load the account first, so it writes whatever the field holds.
        /// </summary>
        public void SaveUserAccount()
        {
            ApplicationSettingsStore.SaveSettings(UserAccountKey, _userAccount);
        }

        /// <summary>
        /// Resolved only while no family is cached and the account has at least one family. A
        /// stored id that matches no family falls back to the first family, and that choice is not
        /// saved. An empty stored id leaves the result null.
        /// </summary>
        public Family SelectedFamily
        {
            get
            {
                ObservableCollection<Family> families = UserAccount.Families;

                if (families != null && _selectedFamily == null && families.Count > 0)
                {
                    Guid kFamilyId = ApplicationSettingsStore.LoadSettings<Guid>(SelectedFamilyIdKey);
                    if (kFamilyId != Guid.Empty)
                    {
                        _selectedFamily = families.FirstOrDefault(f => f.FamilyId == kFamilyId);
                        if (_selectedFamily == null)
                        {
                            _selectedFamily = families[0];
                        }
                    }
                }

                return _selectedFamily;
            }
            set
            {
                // Null is saved too, which clears the stored id, but it raises no change
                // notification. This setter leaves the selected child and the per-child caches as
                // they are.
                var shouldRaisePropertyChanged = value != null;
                SaveFamilyToApplicationSettings(value);
                _selectedFamily = value;
                if (shouldRaisePropertyChanged)
                {
                    RaisePropertyChanged("SelectedFamily");
                }
            }
        }

        private void SaveFamilyToApplicationSettings(Family family)
        {
            ApplicationSettingsStore.SaveSettings(SelectedFamilyIdKey, family?.FamilyId);
        }

        /// <summary>
        /// Depends on SelectedFamily, so a read may also load the account and the family. A stored
        /// id that is not among the family's children falls back to the first non-null active
        /// child, and that choice is saved so later loads find it directly. An empty stored id
        /// gives null.
        /// </summary>
        public Child SelectedChild
        {
            get
            {
                if (SelectedFamily != null && _selectedChild == null && SelectedFamily.Children != null)
                {
                    Guid kChildId = ApplicationSettingsStore.LoadSettings<Guid>(SelectedChildIdKey);
                    if (kChildId != Guid.Empty)
                    {
                        _selectedChild = SelectedFamily.Children.FirstOrDefault(c => c.ChildId == kChildId);
                        if (_selectedChild == null)
                        {
                            _selectedChild = SelectedFamily.Children.FirstOrDefault(c => c != null && c.IsInactive == false);

                            if (_selectedChild != null)
                            {
                                ApplicationSettingsStore.SaveSettings(SelectedChildIdKey, _selectedChild.ChildId);
                            }
                        }
                    }
                }

                return _selectedChild;
            }
            // The four per-child caches are cleared so their next read loads the new child's keys;
            // without this they would keep the previous child's values. Only FavoriteMenuItemParts
            // gets its own notification besides SelectedChild, and only when the new child is
            // non-null.
            set
            {
                var shouldRaisePropertyChanged = value != null;
                SaveChildToApplicationSettings(value);

                _selectedChild = value;

                _favoriteMenuItemParts = null;
                _glanceSortingMenuItemParts = null;
                _statsSortingMenuItemParts = null;
                _activitySummarySettings = null;

                if (shouldRaisePropertyChanged)
                {
                    RaiseINPCForSelectedChild();
                    RaisePropertyChanged("FavoriteMenuItemParts");
                }
            }
        }
        private void SaveChildToApplicationSettings(Child child)
        {
            ApplicationSettingsStore.SaveSettings(SelectedChildIdKey, child?.ChildId);
        }

        public void RaiseINPCForSelectedChild()
        {
            RaisePropertyChanged("SelectedChild");
        }

        /// <summary>
        /// Sets the child, and the family when the family differs, in one step on a thread-pool
        /// task. It then reloads the three per-child menu lists so they are cached before views are
        /// notified. Notifications are raised after the await, and only when both arguments are
        /// non-null.
        /// </summary>
        public async Task SwitchSelectedChildAndFamily(Child child, Family family)
        {
            // Compared by reference against the cached field before the task starts. If the getter
            // has not resolved a family yet, any non-null family counts as different.
            var isDifferentFamily = _selectedFamily != family;

            await Task.Run(() =>
            {
                SaveChildToApplicationSettings(child);
                _selectedChild = child;

                if (isDifferentFamily)
                {
                    SaveFamilyToApplicationSettings(family);
                    _selectedFamily = family;
                }

                _favoriteMenuItemParts = null;
                _glanceSortingMenuItemParts = null;
                _statsSortingMenuItemParts = null;
                // ActivitySummarySettings is cleared but, unlike the three lists read below, is
                // left to load on its next read.
                _activitySummarySettings = null;

                var favoriteItems = FavoriteMenuItemParts;
                var glanceItems = GlanceSortingMenuItemParts;
                var statItems = StatsSortingMenuItemParts;
            });
            if (child != null && family != null)
            {
                RaiseINPCForSelectedChild();
                RaisePropertyChanged("FavoriteMenuItemParts");
                if (isDifferentFamily)
                {
                    RaisePropertyChanged("SelectedFamily");
                }
            }
        }

        /// <summary>
        /// Returns the first family whose OwnerId equals the account's UserId. It returns null when
        /// no family matches or when Families is null.
        /// </summary>
        public Family OwnerOfFamily
        {
            get
            {
                var account = UserAccount;
                if (account.Families == null)
                {
                    return null;
                }

                return account.Families.FirstOrDefault(f => f.OwnerId == account.UserId);
            }
        }

        /// <summary>
        /// Lists the families owned by someone else. A new list is built on every read, so
        /// IsUsingSharing and IsMemberOfFamily, which read it twice, filter the families twice.
        /// </summary>
        public IList<Family> MemberOfFamilies
        {
            get
            {
                var account = UserAccount;
                if (account.Families == null)
                {
                    return null;
                }

                return account.Families.Where(f => f.OwnerId != account.UserId).ToList();
            }
        }

        /// <summary>
        /// Returns null both when the account has no families collection and when no family has the
        /// id.
        /// </summary>
        public Family GetFamilyFromId(Guid familyId)
        {
            var families = UserAccount.Families;
            if (families == null)
            {
                return null;
            }

            return families.FirstOrDefault(f => f.FamilyId == familyId);
        }

        /// <summary>
        /// Searches the families in order and returns the first child with the id, or null when
        /// none matches. It expects Families and each family's Children to be non-null, because
        /// both are enumerated directly.
        /// </summary>
        public Child GetChildFromId(Guid childId)
        {
            foreach (var family in UserAccount.Families)
            {
                var child = family.Children.FirstOrDefault(c => c.ChildId == childId);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// True in two cases: the user belongs to a family owned by someone else, or ShareSettings
        /// lists at least one active share. Reading ShareSettings here may load it from the store.
        /// </summary>
        public bool IsUsingSharing()
        {
            if ((MemberOfFamilies != null && MemberOfFamilies.Any()) ||
                (ShareSettings.ActiveShares != null && ShareSettings.ActiveShares.Any()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same membership test as the first half of IsUsingSharing, without looking at active
        /// shares.
        /// </summary>
        public bool IsMemberOfFamily => MemberOfFamilies != null && MemberOfFamilies.Any();

        /// <summary>
        /// Loaded as a non-nullable short, and whatever the store returns is cached. The setter
        /// compares against the nullable cache, so the first write made before any read always
        /// saves.
        /// </summary>
        public short LastPolicyVersionAccepted
        {
            get
            {
                if (_lastPolicyVersionAccepted == null)
                {
                    _lastPolicyVersionAccepted = ApplicationSettingsStore.LoadSettings<short>(LastPolicyVersionAcceptedKey);
                }
                return _lastPolicyVersionAccepted.Value;
            }
            set
            {
                if (value == _lastPolicyVersionAccepted) return;
                ApplicationSettingsStore.SaveSettings(LastPolicyVersionAcceptedKey, value);
                _lastPolicyVersionAccepted = value;
                RaisePropertyChanged(LastPolicyVersionAcceptedKey);
            }
        }

        /// <summary>
        /// Never null after a read; a missing value gives a new ShareSettings that is cached but
        /// not saved. The setter skips only when the same object is passed again, so edits made in
        /// place are persisted with SaveShareSettings.
        /// </summary>
        public ShareSettings ShareSettings
        {
            get
            {
                if (_shareSettings == null)
                {
                    _shareSettings = ApplicationSettingsStore.LoadSettings<ShareSettings>(ShareSettingsKey);
                    if (_shareSettings == null)
                    {
                        _shareSettings = new ShareSettings();
                    }
                }
                return _shareSettings;
            }
            set
            {
                if (value == _shareSettings) return;

                ApplicationSettingsStore.SaveSettings(ShareSettingsKey, value);
                _shareSettings = value;
                RaisePropertyChanged(ShareSettingsKey);
            }
        }

        public void SaveShareSettings()
        {
            ApplicationSettingsStore.SaveSettings(ShareSettingsKey, _shareSettings);
        }

        /// <summary>
        /// The owner of the family gets FullAccess. A member gets the level stored on the matching
        /// entry in ShareSettings.MemberOfShares, and any other case gets NoAccess. With no
        /// argument the selected family is used, and with no selected family the result is
        /// NoAccess. Example: the id of the user's own family returns FullAccess before any share
        /// is checked.
        /// </summary>
        public MilkBankAccessLevelEnum GetMilkBankAccessLevel(Guid? nullableFamilyId = null)
        {
            Guid familyId;
            if (nullableFamilyId.HasValue)
            {
                familyId = nullableFamilyId.Value;
            }
            else
            {
                if (SelectedFamily == null)
                {
                    return MilkBankAccessLevelEnum.NoAccess;
                }
                familyId = SelectedFamily.FamilyId;
            }

            // OwnerOfFamily is evaluated twice here, and each evaluation scans the account's
            // families again.
            if (OwnerOfFamily != null && OwnerOfFamily.FamilyId == familyId)
            {
                return MilkBankAccessLevelEnum.FullAccess;
            }

            var share = ShareSettings.MemberOfShares?.FirstOrDefault(s => s.FamilyId == familyId);
            if (share != null)
            {
                return share.MilkBankAccessLevel;
            }

            return MilkBankAccessLevelEnum.NoAccess;
        }

        /// <summary>
        /// Unlike most getters, the default built here is saved at once. The mode type is
        /// UsePhoneSettings when the device service reports night mode built into the OS, and
        /// CustomSettings otherwise. Either way the custom schedule runs from 20:00 to 07:00, so it
        /// crosses midnight.
        /// </summary>
        public NightModeSettings NightModeSettings
        {
            get
            {
                if (_nightModeSettings == null)
                {
                    _nightModeSettings = ApplicationSettingsStore.LoadSettings<NightModeSettings>(NightModeSettingsKey);
                    if (_nightModeSettings == null)
                    {
                        var nightModeTypeEnum = NightModeTypeEnum.CustomSettings;
                        if (_deviceInfoService.IsTrueNightModeIncludedInOS())
                        {
                            nightModeTypeEnum = NightModeTypeEnum.UsePhoneSettings;
                        }

                        _nightModeSettings = new NightModeSettings
                        {
                            ModeType = nightModeTypeEnum,
                            CustomSettingsType = NightModeCustomSettingsTypeEnum.CustomSchedule,
                            StartTime = new TimeSpan(20, 0, 0),
                            EndTime = new TimeSpan(7, 0, 0)
                        };
                        ApplicationSettingsStore.SaveSettings(NightModeSettingsKey, _nightModeSettings);
                    }
                }

                return _nightModeSettings;
            }
            set
            {
                if (value == _nightModeSettings) return;

                ApplicationSettingsStore.SaveSettings(NightModeSettingsKey, value);
                _nightModeSettings = value;
                RaisePropertyChanged(NightModeSettingsKey);
            }
        }

        /// <summary>
        /// Saves the cached object as it stands, for callers that edited the NightModeSettings
        /// instance in place.
        /// </summary>
        public void SaveNightModeSettings()
        {
            ApplicationSettingsStore.SaveSettings(NightModeSettingsKey, _nightModeSettings);
        }

        /// <summary>
        /// Private dictionary of background settings keyed by child id. The getter never returns
        /// null, and the setter saves the whole dictionary at once.
        /// </summary>
        private Dictionary<Guid, BackgroundSettings> BackgroundSettings
        {
            get
            {
                if (_backgroundSettings == null)
                {
                    _backgroundSettings = ApplicationSettingsStore.LoadSettings<Dictionary<Guid, BackgroundSettings>>(BackgroundSettingsKey);
                }

                return (_backgroundSettings) ?? (_backgroundSettings = new Dictionary<Guid, BackgroundSettings>());
            }
            set
            {
                _backgroundSettings = value;
                SaveBackgroundSettings();
            }
        }

        /// <summary>
        /// Every write saves the whole dictionary and then raises a change under the
        /// BackgroundSettings key name.
        /// </summary>
        private void SaveBackgroundSettings()
        {
            ApplicationSettingsStore.SaveSettings(BackgroundSettingsKey, _backgroundSettings);
            BackgroundSettingsChanged();
        }

        private void BackgroundSettingsChanged()
        {
            RaisePropertyChanged(BackgroundSettingsKey);
        }

        /// <summary>
        /// A child with no entry gets freshly built defaults. These are not added to the dictionary
        /// or saved, and they persist only if passed to SaveBackgroundSettingsForChild.
        /// </summary>
        public BackgroundSettings GetBackgroundSettingForChild(Guid childId)
        {
            if (!BackgroundSettings.ContainsKey(childId))
            {
                return CreateDefaultBackgroundSetting(childId);
            }

            return BackgroundSettings[childId];
        }

        /// <summary>
        ///  Saves background settings for a child
        /// </summary>
        public void SaveBackgroundSettingsForChild(BackgroundSettings settings)
        {
            // The entry is keyed by settings.ChildId, so any earlier entry for the same id is
            // replaced before the whole dictionary is saved.
            BackgroundSettings[settings.ChildId] = settings;
            SaveBackgroundSettings();
        }

        /// <summary>
        /// When adding a new child the child does not have an id so after creating the child the id is updated.
        /// BackSettings are stored as a dictionary with ChildId as the key. This method updates the
        /// BackgroundSettings dictionary key to be the new childId
        /// </summary>
        /// <param name="childId"></param>
        public void UpdateBackgroundSettingsForNewChild(Guid childId)
        {
            // The entry saved before the child had an id sits under new Guid(). It is moved to
            // childId and its ChildId is updated. If no entry is found under that key, nothing is
            // changed or saved.
            Guid guid = new Guid();
            if (!BackgroundSettings.ContainsKey(guid))
            {
                return;
            }

            var backgroundSettings = BackgroundSettings[guid];
            BackgroundSettings.Remove(guid);

            backgroundSettings.ChildId = childId;

            BackgroundSettings[childId] = backgroundSettings;
            SaveBackgroundSettings();
        }

        /// <summary>
        /// Both modes use a built-in image, with the relative and actual path set to the same file
        /// name. Day uses the light theme and night the dark one.
        /// </summary>
        private static BackgroundSettings CreateDefaultBackgroundSetting(Guid childId)
        {
            var backgroundSettings = new BackgroundSettings
            {
                ChildId = childId,
                DaySettings = new BackgroundModeSettings
                {
                    Type = BackgroundTypeEnum.DefaultImage,
                    RelativeImagePath = DefaultDayImageRelativeImagePath,
                    ActualImagePath = DefaultDayImageRelativeImagePath,
                    Theme = BackgroundThemeEnum.Light
                },
                NightSettings = new BackgroundModeSettings
                {
                    Type = BackgroundTypeEnum.DefaultImage,
                    RelativeImagePath = DefaultNightImageRelativeImagePath,
                    ActualImagePath = DefaultNightImageRelativeImagePath,
                    Theme = BackgroundThemeEnum.Dark
                }
            };
            return backgroundSettings;
        }

        /// <summary>
        /// The setter only replaces the cache. SetNeedsToLoadDefaultDataForReferenceDataType does
        /// the saving, under its lock.
        /// </summary>
        private List<string> LoadDefaultDataForReferenceDataTypeList
        {
            get
            {
                if (_loadDefaultDataForReferenceDataTypeList == null)
                {
                    _loadDefaultDataForReferenceDataTypeList = ApplicationSettingsStore.LoadSettings<List<string>>(LoadDefaultDataForReferenceDataTypeKey);
                    if (_loadDefaultDataForReferenceDataTypeList == null)
                    {
                        _loadDefaultDataForReferenceDataTypeList = new List<string>();
                    }
                }

                return _loadDefaultDataForReferenceDataTypeList;
            }
            set { _loadDefaultDataForReferenceDataTypeList = value; }
        }

        /// <summary>
        /// Adds or removes one entry under the lock. It edits a copy and then swaps the copy in, so
        /// readers that enumerate the cached list without the lock never see it change. Adding an
        /// entry already present, or removing from an empty list, returns without saving.
        /// </summary>
        public void SetNeedsToLoadDefaultDataForReferenceDataType(string typeName, bool shouldLoadDefaultData, Guid familyId = default(Guid))
        {
            lock (this._defaultDataForReferenceDataTypeLockObject)
            {
                var loadDefaultDataList = LoadDefaultDataForReferenceDataTypeList.ToList();

                var lookupKeyForLoadDefaultData = GetLookupKeepForLoadDefaultDataForReferenceData(familyId, typeName);
                if (shouldLoadDefaultData)
                {
                    if (loadDefaultDataList.Any(i => i == lookupKeyForLoadDefaultData))
                    {
                        return;
                    }
                    loadDefaultDataList.Add(lookupKeyForLoadDefaultData);
                }
                else
                {
                    if (loadDefaultDataList.Count == 0)
                    {
                        return;
                    }
                    loadDefaultDataList.RemoveAll(i => i.Equals(lookupKeyForLoadDefaultData));
                }

                LoadDefaultDataForReferenceDataTypeList = loadDefaultDataList;
                // An empty list is saved as null, and the getter turns a null load back into an
                // empty list.
                ApplicationSettingsStore.SaveSettings(LoadDefaultDataForReferenceDataTypeKey, loadDefaultDataList.Count > 0 ? loadDefaultDataList : null);
            }
        }

        /// <summary>
        /// Reads the cached list without taking the lock. This relies on the set method replacing
        /// the list as a whole rather than editing it.
        /// </summary>
        public bool GetNeedsToLoadDefaultDataForReferenceDataType(string typeName, Guid familyId = default(Guid))
        {
            return LoadDefaultDataForReferenceDataTypeList.Any(i => i.Equals(GetLookupKeepForLoadDefaultDataForReferenceData(familyId, typeName)));
        }

        /// <summary>
        /// If familyId is left at its default value, the selected family's id is used, so a
        /// selected family is then required. Example: family id F and type name "Unit" give the
        /// entry "F|Unit".
        /// </summary>
        private string GetLookupKeepForLoadDefaultDataForReferenceData(Guid familyId, string typeName)
        {
            if (familyId == default(Guid))
            {
                familyId = SelectedFamily.FamilyId;
            }

            return familyId + "|" + typeName;
        }

        /// <summary>
        /// The getter returns the field as it stands; only the startup preload reads the stored
        /// value.
        /// </summary>
        public bool UseDefaultSystemFonts
        {
            get { return _useDefaultSystemFonts; }
            set
            {
                if (value == _useDefaultSystemFonts) return;
                ApplicationSettingsStore.SaveSettings(UseSystemDefaultFontsKey, value);
                _useDefaultSystemFonts = value;
                RaisePropertyChanged("UseDefaultSystemFonts");
            }
        }

        /// <summary>
        /// Plain field filled by the preload from a literal key; the setter saves under the same
        /// literal.
        /// </summary>
        public bool DefaultBottleFeedingValuesOnNewActivity
        {
            get { return _defaultBottleFeedingValuesOnNewActivity; }
            set
            {
                if (_defaultBottleFeedingValuesOnNewActivity == value) return;
                ApplicationSettingsStore.SaveSettings("DefaultBottleFeedingValuesOnNewActivity", value);
                _defaultBottleFeedingValuesOnNewActivity = value;
                RaisePropertyChanged("DefaultBottleFeedingValuesOnNewActivity");
            }
        }

        /// <summary>
        /// Defaults to false when nothing is stored. The default is cached but not saved, and a set
        /// before any read always saves because null never equals a bool.
        /// </summary>
        public bool IsBreastFeedingIntervalEnabled
        {
            get
            {
                if (_isBreastFeedingIntervalEnabled == null)
                {
                    _isBreastFeedingIntervalEnabled = ApplicationSettingsStore.LoadSettings<bool?>(IsBreastFeedingIntervalEnabledKey);
                    if (_isBreastFeedingIntervalEnabled == null)
                    {
                        _isBreastFeedingIntervalEnabled = false;
                    }
                }

                return _isBreastFeedingIntervalEnabled.Value;
            }
            set
            {
                if (_isBreastFeedingIntervalEnabled == value) return;
                ApplicationSettingsStore.SaveSettings(IsBreastFeedingIntervalEnabledKey, value);
                _isBreastFeedingIntervalEnabled = value;
                RaisePropertyChanged(IsBreastFeedingIntervalEnabledKey);
            }
        }

        /// <summary>
        /// Also defaults to false when nothing is stored, cached but not saved.
        /// </summary>
        public bool ShouldPromptToEnableBreastFeedingInterval
        {
            get
            {
                if (_shouldPromptToEnableBreastFeedingInterval == null)
                {
                    _shouldPromptToEnableBreastFeedingInterval = ApplicationSettingsStore.LoadSettings<bool?>(ShouldPromptToEnableBreastFeedingIntervalKey);
                    if (_shouldPromptToEnableBreastFeedingInterval == null)
                    {
                        _shouldPromptToEnableBreastFeedingInterval = false;
                    }
                }

                return _shouldPromptToEnableBreastFeedingInterval.Value;
            }
            set
            {
                if (_shouldPromptToEnableBreastFeedingInterval == value) return;
                ApplicationSettingsStore.SaveSettings(ShouldPromptToEnableBreastFeedingIntervalKey, value);
                _shouldPromptToEnableBreastFeedingInterval = value;
                RaisePropertyChanged(ShouldPromptToEnableBreastFeedingIntervalKey);
            }
        }

        /// <summary>
        /// This getter and the similar boolean getters below, up to
        /// DisplayInProcessActivityNotification, default to true when nothing is stored, and cache
        /// that default without saving it.
        /// </summary>
        public bool ShouldPromptToDisplayContactUs
        {
            get
            {
                if (_shouldPromptToDisplayContactUs == null)
                {
                    _shouldPromptToDisplayContactUs = ApplicationSettingsStore.LoadSettings<bool?>(ShouldPromptToDisplayContactUsKey);
                    if (_shouldPromptToDisplayContactUs == null)
                    {
                        _shouldPromptToDisplayContactUs = true;
                    }
                }

                return _shouldPromptToDisplayContactUs.Value;
            }
            set
            {
                if (_shouldPromptToDisplayContactUs == value) return;
                ApplicationSettingsStore.SaveSettings(ShouldPromptToDisplayContactUsKey, value);
                _shouldPromptToDisplayContactUs = value;
                RaisePropertyChanged(ShouldPromptToDisplayContactUsKey);
            }
        }

        public bool ShouldPromptToDisplaySharing
        {
            get
            {
                if (_shouldPromptToDisplaySharing == null)
                {
                    _shouldPromptToDisplaySharing = ApplicationSettingsStore.LoadSettings<bool?>(ShouldPromptToDisplaySharingKey);
                    if (_shouldPromptToDisplaySharing == null)
                    {
                        _shouldPromptToDisplaySharing = true;
                    }
                }

                return _shouldPromptToDisplaySharing.Value;
            }
            set
            {
                if (_shouldPromptToDisplaySharing == value) return;
                ApplicationSettingsStore.SaveSettings(ShouldPromptToDisplaySharingKey, value);
                _shouldPromptToDisplaySharing = value;
                RaisePropertyChanged(ShouldPromptToDisplaySharingKey);
            }
        }

        public bool ShouldPromptToRecordSecondTypeOfActivity
        {
            get
            {
                if (_shouldPromptToRecordSecondTypeOfActivity == null)
                {
                    _shouldPromptToRecordSecondTypeOfActivity = ApplicationSettingsStore.LoadSettings<bool?>(ShouldPromptToRecordSecondTypeOfActivityKey);
                    if (_shouldPromptToRecordSecondTypeOfActivity == null)
                    {
                        _shouldPromptToRecordSecondTypeOfActivity = true;
                    }
                }

                return _shouldPromptToRecordSecondTypeOfActivity.Value;
            }
            set
            {
                if (_shouldPromptToRecordSecondTypeOfActivity == value) return;
                ApplicationSettingsStore.SaveSettings(ShouldPromptToRecordSecondTypeOfActivityKey, value);
                _shouldPromptToRecordSecondTypeOfActivity = value;
                RaisePropertyChanged(ShouldPromptToRecordSecondTypeOfActivityKey);
            }
        }

        public bool DefaultSupplementValuesOnNewActivity
        {
            get
            {
                if (_defaultSupplementValuesOnNewActivity == null)
                {
                    _defaultSupplementValuesOnNewActivity = ApplicationSettingsStore.LoadSettings<bool?>(DefaultSupplementValuesOnNewActivityKey);
                    if (_defaultSupplementValuesOnNewActivity == null)
                    {
                        _defaultSupplementValuesOnNewActivity = true;
                    }
                }

                return _defaultSupplementValuesOnNewActivity.Value;
            }

            set
            {
                if (_defaultSupplementValuesOnNewActivity == value) return;

                ApplicationSettingsStore.SaveSettings(DefaultSupplementValuesOnNewActivityKey, value);
                _defaultSupplementValuesOnNewActivity = value;
                RaisePropertyChanged(DefaultSupplementValuesOnNewActivityKey);
            }
        }

        public bool DefaultIllnessMedicationValuesOnNewActivity
        {
            get
            {
                if (_defaultIllnessMedicationValuesOnNewActivity == null)
                {

                    _defaultIllnessMedicationValuesOnNewActivity = ApplicationSettingsStore.LoadSettings<bool?>(DefaultIllnessMedicationValuesOnNewActivityKey);
                    if (_defaultIllnessMedicationValuesOnNewActivity == null)
                    {
                        _defaultIllnessMedicationValuesOnNewActivity = true;
                    }
                }

                return _defaultIllnessMedicationValuesOnNewActivity.Value;
            }
            set
            {
                if (_defaultIllnessMedicationValuesOnNewActivity == value) return;

                ApplicationSettingsStore.SaveSettings(DefaultIllnessMedicationValuesOnNewActivityKey, value);
                _defaultIllnessMedicationValuesOnNewActivity = value;
                RaisePropertyChanged(DefaultIllnessMedicationValuesOnNewActivityKey);
            }
        }

        /// <summary>
        /// Lists have no equality check, so every set saves and notifies. The getter hands out the
        /// cached list itself, so edits made in place are not saved until the list is set again.
        /// </summary>
        public List<ValidMenuItems> ActivitiesToHideMood
        {
            get
            {

                if (_activitiesToHideMood == null)
                {
                    _activitiesToHideMood = ApplicationSettingsStore.LoadSettings<List<ValidMenuItems>>(ActivitiesToHideMoodKey);
                    if (_activitiesToHideMood == null)
                    {
                        _activitiesToHideMood = new List<ValidMenuItems>();
                    }
                }
                return _activitiesToHideMood;
            }
            set
            {
                ApplicationSettingsStore.SaveSettings(ActivitiesToHideMoodKey, value);
                _activitiesToHideMood = value;
                RaisePropertyChanged(ActivitiesToHideMoodKey);
            }
        }

        /// <summary>
        /// Same load, default and save behaviour as ActivitiesToHideMood, kept under its own key.
        /// </summary>
        public List<ValidMenuItems> ActivitiesToKeepScreenOn
        {
            get
            {
                if (_activitiesToKeepScreenOn == null)
                {
                    _activitiesToKeepScreenOn = ApplicationSettingsStore.LoadSettings<List<ValidMenuItems>>(ActivitiesToKeepScreenOnKey);
                    if (_activitiesToKeepScreenOn == null)
                    {
                        _activitiesToKeepScreenOn = new List<ValidMenuItems>();
                    }
                }
                return _activitiesToKeepScreenOn;
            }
            set
            {
                ApplicationSettingsStore.SaveSettings(ActivitiesToKeepScreenOnKey, value);
                _activitiesToKeepScreenOn = value;
                RaisePropertyChanged(ActivitiesToKeepScreenOnKey);
            }
        }

        /// <summary>
        /// The key text differs from the constant's name, so the notification uses the stored key
        /// string "DisplayBreastFeedingLastSessionLengthInAddNew".
        /// </summary>
        public bool DisplayBreastFeedingLastSessionLengthInAddNew
        {
            get
            {
                if (_displayBreastFeedingLastSessionLengthInAddNew == null)
                {
                    _displayBreastFeedingLastSessionLengthInAddNew = ApplicationSettingsStore.LoadSettings<bool?>(ShowBreastFeedingLastSessionLengthInAddNewKey);
                    if (_displayBreastFeedingLastSessionLengthInAddNew == null)
                    {
                        _displayBreastFeedingLastSessionLengthInAddNew = true;
                    }
                }

                return _displayBreastFeedingLastSessionLengthInAddNew.Value;
            }
            set
            {
                if (_displayBreastFeedingLastSessionLengthInAddNew == value) return;

                ApplicationSettingsStore.SaveSettings(ShowBreastFeedingLastSessionLengthInAddNewKey, value);
                _displayBreastFeedingLastSessionLengthInAddNew = value;
                RaisePropertyChanged(ShowBreastFeedingLastSessionLengthInAddNewKey);
            }
        }

        public bool DisplayStatsSleepingDailyNapWindow
        {
            get
            {
                if (_displayStatsSleepingDailyNapWindow == null)
                {
                    _displayStatsSleepingDailyNapWindow = ApplicationSettingsStore.LoadSettings<bool?>(DisplayStatsSleepingDailyNapWindowKey);
                    if (_displayStatsSleepingDailyNapWindow == null)
                    {
                        _displayStatsSleepingDailyNapWindow = true;
                    }
                }

                return _displayStatsSleepingDailyNapWindow.Value;
            }
            set
            {
                if (value == _displayStatsSleepingDailyNapWindow) return;

                ApplicationSettingsStore.SaveSettings(DisplayStatsSleepingDailyNapWindowKey, value);
                _displayStatsSleepingDailyNapWindow = value;
                RaisePropertyChanged(DisplayStatsSleepingDailyNapWindowKey);
            }
        }

        public bool DisplayStatsSleepingDailyTotalWindow
        {
            get
            {
                if (_displayStatsSleepingDailyTotalWindow == null)
                {
                    _displayStatsSleepingDailyTotalWindow = ApplicationSettingsStore.LoadSettings<bool?>(DisplayStatsSleepingDailyTotalWindowKey);
                    if (_displayStatsSleepingDailyTotalWindow == null)
                    {
                        _displayStatsSleepingDailyTotalWindow = true;
                    }
                }

                return _displayStatsSleepingDailyTotalWindow.Value;
            }
            set
            {
                if (value == _displayStatsSleepingDailyTotalWindow) return;

                ApplicationSettingsStore.SaveSettings(DisplayStatsSleepingDailyTotalWindowKey, value);
                _displayStatsSleepingDailyTotalWindow = value;
                RaisePropertyChanged(DisplayStatsSleepingDailyTotalWindowKey);
            }
        }

        /// <summary>
        /// Plain field loaded only by the preload. Both the save and the notification use the
        /// literal name.
        /// </summary>
        public bool DoNotDisplayTipMessages
        {
            get { return _doNotDisplayTipMessages; }
            set
            {
                if (_doNotDisplayTipMessages == value) return;
                ApplicationSettingsStore.SaveSettings("DoNotDisplayTipMessages", value);
                _doNotDisplayTipMessages = value;
                RaisePropertyChanged("DoNotDisplayTipMessages");
            }
        }

        public bool DisplayInProcessActivityNotification
        {
            get
            {
                if (_displayInProcessActivityNotification == null)
                {
                    _displayInProcessActivityNotification = ApplicationSettingsStore.LoadSettings<bool?>(DisplayInProcessActivityNotificationKey);
                    if (_displayInProcessActivityNotification == null)
                    {
                        _displayInProcessActivityNotification = true;
                    }
                }

                return _displayInProcessActivityNotification.Value;
            }
            set
            {
                if (value == _displayInProcessActivityNotification) return;

                ApplicationSettingsStore.SaveSettings(DisplayInProcessActivityNotificationKey, value);
                _displayInProcessActivityNotification = value;
                RaisePropertyChanged(DisplayInProcessActivityNotificationKey);
            }
        }

        /// <summary>
        /// Plain field loaded only by the preload and saved under a literal key.
        /// </summary>
        public bool IsInPresentationMode
        {
            get { return _isInPresentationMode; }
            set
            {
                if (value == _isInPresentationMode) return;
                ApplicationSettingsStore.SaveSettings("IsInPresentationMode", value);
                _isInPresentationMode = value;
                RaisePropertyChanged("IsInPresentationMode");
            }
        }

        public bool UseDefaultTimePickerInterval
        {
            get { return _useDefaultTimePickerInterval; }
            set
            {
                if (value == _useDefaultTimePickerInterval) return;
                ApplicationSettingsStore.SaveSettings(UseDefaultTimePickerIntervalKey, value);
                _useDefaultTimePickerInterval = value;
                RaisePropertyChanged(UseDefaultTimePickerIntervalKey);
            }
        }

        /// <summary>
        /// Null is a valid value. The setter compares nullable ints, so setting null when the value
        /// is already null does nothing.
        /// </summary>
        public int? LastPumpingSoundReminderAfterInMinutes
        {
            get { return _lastPumpingSoundReminderAfterInMinutes; }
            set
            {
                if (value == _lastPumpingSoundReminderAfterInMinutes) return;
                ApplicationSettingsStore.SaveSettings("LastPumpingSoundReminderAfterInMinutes", value);
                _lastPumpingSoundReminderAfterInMinutes = value;
                RaisePropertyChanged("LastPumpingSoundReminderAfterInMinutes");
            }
        }

        public MainPageTabTypeEnum MainPageTabToNavigateOnStartup
        {
            get
            {
                // Unknown marks "not loaded". A stored Unknown, or nothing at all, becomes
                // Favorites.
                if (_mainPageTabToNavigateStartup == MainPageTabTypeEnum.Unknown)
                {
                    var loaded = ApplicationSettingsStore.LoadSettings<MainPageTabTypeEnum>(MainPageTabToNavigateStartupKey);
                    if (loaded == MainPageTabTypeEnum.Unknown)
                    {
                        loaded = MainPageTabTypeEnum.Favorites;
                    }
                    _mainPageTabToNavigateStartup = loaded;
                }
                return _mainPageTabToNavigateStartup;
            }
            // The notification uses the property name, because the stored key
            // "MainPageTabToNavigateStartup" has different text.
            set
            {
                if (_mainPageTabToNavigateStartup == value) return;
                ApplicationSettingsStore.SaveSettings(MainPageTabToNavigateStartupKey, value);
                _mainPageTabToNavigateStartup = value;
                RaisePropertyChanged("MainPageTabToNavigateOnStartup");
            }
        }

        public MainPageTabTypeEnum MainPageTabToNavigateOnAddNewActivity
        {
            get
            {
                // Unknown marks "not loaded". Nothing stored means the Glance tab.
                if (_mainPageTabToNavigateOnAddNewActivity == MainPageTabTypeEnum.Unknown)
                {
                    var loaded = ApplicationSettingsStore.LoadSettings<MainPageTabTypeEnum>("MainPageTabToNavigateOnAddNewActivity");
                    if (loaded == MainPageTabTypeEnum.Unknown)
                    {
                        loaded = MainPageTabTypeEnum.Glance;
                    }
                    _mainPageTabToNavigateOnAddNewActivity = loaded;
                }
                return _mainPageTabToNavigateOnAddNewActivity;
            }
            set
            {
                if (_mainPageTabToNavigateOnAddNewActivity == value) return;
                ApplicationSettingsStore.SaveSettings("MainPageTabToNavigateOnAddNewActivity", value);
                _mainPageTabToNavigateOnAddNewActivity = value;
                RaisePropertyChanged("MainPageTabToNavigateOnAddNewActivity");
            }
        }

        /// <summary>
        /// Unlike the other boolean getters, the missing-value default goes through the setter.
        /// True is therefore saved to the store, and a change notification is raised from inside
        /// the getter, which may run on the preload thread.
        /// </summary>
        public bool ShowAllFeedingsGlanceItem
        {
            get
            {
                if (_showAllFeedingsGlanceItem == null)
                {
                    _showAllFeedingsGlanceItem = ApplicationSettingsStore.LoadSettings<bool?>(ShowAllFeedingsGlanceItemKey);
                    if (_showAllFeedingsGlanceItem == null)
                    {
                        ShowAllFeedingsGlanceItem = true;
                    }
                }

                return _showAllFeedingsGlanceItem.Value;
            }
            set
            {
                if (value == _showAllFeedingsGlanceItem) return;

                ApplicationSettingsStore.SaveSettings(ShowAllFeedingsGlanceItemKey, value);
                _showAllFeedingsGlanceItem = value;
                RaisePropertyChanged(ShowAllFeedingsGlanceItemKey);
            }
        }

        /// <summary>
        /// Same write-through default as ShowAllFeedingsGlanceItem: a missing value is saved as
        /// true and notified.
        /// </summary>
        public bool IncludePartialSleepSessionsInGlance
        {
            get
            {
                if (_includePartialSleepSessionsInGlance == null)
                {
                    _includePartialSleepSessionsInGlance = ApplicationSettingsStore.LoadSettings<bool?>(IncludePartialSleepSessionsInGlanceKey);
                    if (_includePartialSleepSessionsInGlance == null)
                    {
                        IncludePartialSleepSessionsInGlance = true;
                    }
                }

                return _includePartialSleepSessionsInGlance.Value;
            }
            set
            {
                if (value == _includePartialSleepSessionsInGlance) return;

                ApplicationSettingsStore.SaveSettings(IncludePartialSleepSessionsInGlanceKey, value);
                _includePartialSleepSessionsInGlance = value;
                RaisePropertyChanged(IncludePartialSleepSessionsInGlanceKey);
            }
        }

        /// <summary>
        /// Same write-through default as ShowAllFeedingsGlanceItem.
        /// </summary>
        public bool ShowAwakeWindowDetailsInGlance
        {
            get
            {
                if (_showAwakeWindowDetailsInGlance == null)
                {
                    _showAwakeWindowDetailsInGlance = ApplicationSettingsStore.LoadSettings<bool?>(ShowAwakeWindowDetailsInGlanceKey);
                    if (_showAwakeWindowDetailsInGlance == null)
                    {
                        ShowAwakeWindowDetailsInGlance = true;
                    }
                }

                return _showAwakeWindowDetailsInGlance.Value;
            }
            set
            {
                if (value == _showAwakeWindowDetailsInGlance) return;

                ApplicationSettingsStore.SaveSettings(ShowAwakeWindowDetailsInGlanceKey, value);
                _showAwakeWindowDetailsInGlance = value;
                RaisePropertyChanged(ShowAwakeWindowDetailsInGlanceKey);
            }
        }

        public GlanceItemDetailActionEnum GlanceItemDetailAction
        {
            get
            {
                // Unknown marks "not loaded". Nothing stored means the pop-up action.
                if (_glanceItemDetailAction == GlanceItemDetailActionEnum.Unknown)
                {
                    var loaded = ApplicationSettingsStore.LoadSettings<GlanceItemDetailActionEnum>(GlanceItemDetailActionKey);
                    if (loaded == GlanceItemDetailActionEnum.Unknown)
                    {
                        loaded = GlanceItemDetailActionEnum.ShowPopUp;
                    }
                    _glanceItemDetailAction = loaded;
                }
                return _glanceItemDetailAction;
            }
            set
            {
                if (_glanceItemDetailAction == value) return;
                ApplicationSettingsStore.SaveSettings(GlanceItemDetailActionKey, value);
                _glanceItemDetailAction = value;
                RaisePropertyChanged(GlanceItemDetailActionKey);
            }
        }

        /// <summary>
        /// Same list handling as ActivitiesToHideMood: an empty list when nothing is stored, and
        /// every set saves and notifies.
        /// </summary>
        public List<ValidMenuItems> MainPageActivitiesToExclude
        {
            get
            {
                if (_mainPageActivitiesToExclude == null)
                {
                    _mainPageActivitiesToExclude = ApplicationSettingsStore.LoadSettings<List<ValidMenuItems>>(MainPageActivitiesToExcludeKey);
                    if (_mainPageActivitiesToExclude == null)
                    {
                        _mainPageActivitiesToExclude = new List<ValidMenuItems>();
                    }
                }

                return _mainPageActivitiesToExclude;
            }
            set
            {
                ApplicationSettingsStore.SaveSettings(MainPageActivitiesToExcludeKey, value);
                _mainPageActivitiesToExclude = value;
                RaisePropertyChanged(MainPageActivitiesToExcludeKey);
            }
        }

        /// <summary>
        /// Loaded as a plain bool, so whatever the store returns for a missing key is cached. The
        /// same applies to the other tapped flags and the welcome flags below, since none has an
        /// explicit default.
        /// </summary>
        public bool HasGlanceItemBeenTapped
        {
            get
            {
                if (_hasGlanceItemBeenTapped == null)
                {
                    _hasGlanceItemBeenTapped = ApplicationSettingsStore.LoadSettings<bool>(HasGlanceItemBeenTappedKey);
                }
                return _hasGlanceItemBeenTapped.Value;
            }

            set
            {
                if (value == _hasGlanceItemBeenTapped) return;

                ApplicationSettingsStore.SaveSettings(HasGlanceItemBeenTappedKey, value);
                _hasGlanceItemBeenTapped = value;
                RaisePropertyChanged(HasGlanceItemBeenTappedKey);
            }
        }

        public bool HasJournalItemBeenTapped
        {
            get
            {
                if (_hasJournalItemBeenTapped == null)
                {
                    _hasJournalItemBeenTapped = ApplicationSettingsStore.LoadSettings<bool>(HasJournalItemBeenTappedKey);
                }
                return _hasJournalItemBeenTapped.Value;
            }

            set
            {
                if (value == _hasJournalItemBeenTapped) return;

                ApplicationSettingsStore.SaveSettings(HasJournalItemBeenTappedKey, value);
                _hasJournalItemBeenTapped = value;
                RaisePropertyChanged(HasJournalItemBeenTappedKey);
            }
        }

        public bool HasStatSummaryItemBeenTapped
        {
            get
            {
                if (_hasStatSummaryItemBeenTapped == null)
                {
                    _hasStatSummaryItemBeenTapped = ApplicationSettingsStore.LoadSettings<bool>(HasStatSummaryItemBeenTappedKey);
                }
                return _hasStatSummaryItemBeenTapped.Value;
            }

            set
            {
                if (value == _hasStatSummaryItemBeenTapped) return;

                ApplicationSettingsStore.SaveSettings(HasStatSummaryItemBeenTappedKey, value);
                _hasStatSummaryItemBeenTapped = value;
                RaisePropertyChanged(HasStatSummaryItemBeenTappedKey);
            }
        }

        /// <summary>
        /// Loaded as a plain bool with no explicit default, like the tapped flags; the setter
        /// compares against the nullable cache.
        /// </summary>
        public bool DisplayMainPageWelcomeGlance
        {
            get
            {
                if (_displayMainPageWelcomeGlance == null)
                {
                    _displayMainPageWelcomeGlance = ApplicationSettingsStore.LoadSettings<bool>(DisplayMainPageWelcomePromptGlanceKey);
                }
                return _displayMainPageWelcomeGlance.Value;
            }
            set
            {
                if (value == _displayMainPageWelcomeGlance) return;

                ApplicationSettingsStore.SaveSettings(DisplayMainPageWelcomePromptGlanceKey, value);
                _displayMainPageWelcomeGlance = value;
                RaisePropertyChanged(DisplayMainPageWelcomePromptGlanceKey);
            }
        }

        public bool DisplayMainPageWelcomeJournal
        {
            get
            {
                if (_displayMainPageWelcomeJournal == null)
                {
                    _displayMainPageWelcomeJournal = ApplicationSettingsStore.LoadSettings<bool>(DisplayMainPageWelcomePromptJournalKey);
                }
                return _displayMainPageWelcomeJournal.Value;
            }
            set
            {
                if (value == _displayMainPageWelcomeJournal) return;

                ApplicationSettingsStore.SaveSettings(DisplayMainPageWelcomePromptJournalKey, value);
                _displayMainPageWelcomeJournal = value;
                RaisePropertyChanged("DisplayMainPageWelcomeJournal");
            }
        }

        public bool DisplayMainPageWelcomeStats
        {
            get
            {
                if (_displayMainPageWelcomeStats == null)
                {
                    _displayMainPageWelcomeStats = ApplicationSettingsStore.LoadSettings<bool>(DisplayMainPageWelcomePromptStatsKey);
                }
                return _displayMainPageWelcomeStats.Value;
            }
            set
            {
                if (value == _displayMainPageWelcomeStats) return;

                ApplicationSettingsStore.SaveSettings(DisplayMainPageWelcomePromptStatsKey, value);
                _displayMainPageWelcomeStats = value;
                RaisePropertyChanged("DisplayMainPageWelcomeStats");
            }
        }

        /// <summary>
        /// Same plain-bool load and compare-then-save pattern as the tapped flags.
        /// </summary>
        public bool WasPromptedToUpdateForMultipleBottleContents
        {
            get
            {
                if (_wasPromptedToUpdateForMultipleBottleContents == null)
                {
                    _wasPromptedToUpdateForMultipleBottleContents = ApplicationSettingsStore.LoadSettings<bool>(WasPromptedToUpdateForMultipleBottleContentsKey);
                }
                return _wasPromptedToUpdateForMultipleBottleContents.Value;
            }
            set
            {
                if (value == _wasPromptedToUpdateForMultipleBottleContents) return;

                ApplicationSettingsStore.SaveSettings(WasPromptedToUpdateForMultipleBottleContentsKey, value);
                _wasPromptedToUpdateForMultipleBottleContents = value;
                RaisePropertyChanged(WasPromptedToUpdateForMultipleBottleContentsKey);
            }
        }

        /// <summary>
        /// Loaded as a non-nullable DateTime and cached. The setter always caches and saves, with
        /// no equality check and no change notification.
        /// </summary>
        public DateTime LastPromptedAppForReview
        {
            get
            {
                _lastPromptedForAppReview = _lastPromptedForAppReview ?? ApplicationSettingsStore.LoadSettings<DateTime>("LastPromptedAppForReview");
                return _lastPromptedForAppReview.Value;
            }
            set
            {
                _lastPromptedForAppReview = value;
                ApplicationSettingsStore.SaveSettings("LastPromptedAppForReview", value);
            }
        }

        /// <summary>
        /// Never null after a read; the fallback check sits outside the load branch, so it also
        /// covers a null load. The setter saves without raising a change. Edits to the returned
        /// object are persisted with SaveMarketingAnalytics, which returns the store's save task so
        /// callers can await it.
        /// </summary>
        public MarketingAnalytics MarketingAnalytics
        {
            get
            {
                if (_marketingAnalytics == null)
                {
                    _marketingAnalytics = ApplicationSettingsStore.LoadSettings<MarketingAnalytics>(MarketingAnalyticsKey);
                }

                if (_marketingAnalytics == null)
                {
                    _marketingAnalytics = new MarketingAnalytics();
                }

                return _marketingAnalytics;
            }
            set
            {
                if (value == _marketingAnalytics) return;
                _marketingAnalytics = value;
                ApplicationSettingsStore.SaveSettings(MarketingAnalyticsKey, value);
            }
        }
        public Task SaveMarketingAnalytics()
        {
            return ApplicationSettingsStore.SaveSettings(MarketingAnalyticsKey, _marketingAnalytics);
        }
        /// <summary>
        /// Stored counter. The setter is private, so the count changes only through
        /// IncreaseActivitiesRecordedCountByOne.
        /// </summary>
        public int ActivitiesRecordedCountDeprecated
        {
            get
            {
                _activitiesRecordedCount = _activitiesRecordedCount ?? ApplicationSettingsStore.LoadSettings<int>(RecordedActivitiesCountKey);
                return _activitiesRecordedCount.Value;
            }
            private set
            {
                if (value == _activitiesRecordedCount) return;
                _activitiesRecordedCount = value;
                ApplicationSettingsStore.SaveSettings(RecordedActivitiesCountKey, value);
            }
        }
        /// <summary>
        /// Reads through the getter, loading the stored count if needed, then saves the sum.
        /// Example: a stored 4 becomes 5 in both the cache and the store.
        /// </summary>
        public void IncreaseActivitiesRecordedCountByOne()
        {
            ActivitiesRecordedCountDeprecated += 1;
        }

        /// <summary>
        /// Read-only in this class. The first read caches the stored value and marks it loaded,
        /// even when that value is null.
        /// </summary>
        public DateTime? NextPromptForFeedbackAt
        {
            get
            {
                if (_nextPromptForFeedbackLoaded == false)
                {
                    _nextPromptForFeedbackAt = ApplicationSettingsStore.LoadSettings<DateTime?>(NextPromptForFeedbackAtKey);
                    _nextPromptForFeedbackLoaded = true;
                }

                return _nextPromptForFeedbackAt;
            }
        }

        /// <summary>
        /// Cached after the first load as whatever enum value the store returns.
        /// SetLastFeedbackAction saves first, then updates the cache, and raises no notification.
        /// </summary>
        public FeedbackActionEnum LastFeedbackAction
        {
            get
            {
                if (_lastFeedbackAction == null)
                {
                    _lastFeedbackAction = ApplicationSettingsStore.LoadSettings<FeedbackActionEnum>(LastFeedbackActionKey);
                }

                return _lastFeedbackAction.Value;
            }
        }

        public void SetLastFeedbackAction(FeedbackActionEnum action)
        {
            ApplicationSettingsStore.SaveSettings(LastFeedbackActionKey, action);
            _lastFeedbackAction = action;
        }

        /// <summary>
        /// Dictionary keyed by string, with the next display time as the value. A missing value
        /// gives an empty dictionary that is cached but not saved. Edits to the returned dictionary
        /// are persisted with SaveUpgradeToProAdNextOccurrenceSettings.
        /// </summary>
        public Dictionary<string, DateTime> DisplayUpgradeToProAdNextOccurrences
        {
            get
            {
                if (_displayUpgradeToProAdNextOccurrences == null)
                {
                    _displayUpgradeToProAdNextOccurrences = ApplicationSettingsStore.LoadSettings<Dictionary<string, DateTime>>(DisplayUpgradeToProAdNextOccurrencesKey);
                    if (_displayUpgradeToProAdNextOccurrences == null)
                    {
                        _displayUpgradeToProAdNextOccurrences = new Dictionary<string, DateTime>();
                    }
                }
                return _displayUpgradeToProAdNextOccurrences;
            }

            set
            {
                ApplicationSettingsStore.SaveSettings(DisplayUpgradeToProAdNextOccurrencesKey, value);
                _displayUpgradeToProAdNextOccurrences = value;
                RaisePropertyChanged(DisplayUpgradeToProAdNextOccurrencesKey);
            }
        }

        public void SaveUpgradeToProAdNextOccurrenceSettings()
        {
            ApplicationSettingsStore.SaveSettings(DisplayUpgradeToProAdNextOccurrencesKey, _displayUpgradeToProAdNextOccurrences);
        }

        /// <summary>
        /// Plain field loaded only by the preload and saved under its key constant.
        /// </summary>
        public bool DoNotPromptForLiveEvents
        {
            get { return _doNotPromptForLiveEvents; }
            set
            {
                if (_doNotPromptForLiveEvents == value) return;
                ApplicationSettingsStore.SaveSettings(DoNotPromptForLiveEventsKey, value);
                _doNotPromptForLiveEvents = value;
                RaisePropertyChanged(DoNotPromptForLiveEventsKey);
            }
        }

        /// <summary>
        /// Never null after a read; a missing value becomes a new DeviceInfo that is cached but not
        /// saved. The setter always saves and notifies, even when given the same object.
        /// </summary>
        public DeviceInfo DeviceInfo
        {
            get
            {
                _deviceInfo = _deviceInfo ?? ApplicationSettingsStore.LoadSettings<DeviceInfo>(DeviceInfoKey);
                return _deviceInfo ?? (_deviceInfo = new DeviceInfo());
            }
            set
            {
                _deviceInfo = value;
                SaveDeviceInfo();
                RaisePropertyChanged(DeviceInfoKey);
            }
        }

        /// <summary>
        /// A missing, null or whitespace stored value becomes an empty string. Because the cache is
        /// then no longer null, the getter does not go back to the store.
        /// </summary>
        public string LastRegisteredPushNotificationChannel
        {
            get
            {
                if (_lastRegisteredPushNotificationChannel == null)
                {
                    _lastRegisteredPushNotificationChannel = ApplicationSettingsStore.LoadSettings<string>(LastRegisteredPushNotificationChannelKey);
                    if (String.IsNullOrWhiteSpace(_lastRegisteredPushNotificationChannel))
                    {
                        _lastRegisteredPushNotificationChannel = string.Empty;
                    }
                }
                return _lastRegisteredPushNotificationChannel;
            }
            set
            {
                if (_lastRegisteredPushNotificationChannel == value) return;
                ApplicationSettingsStore.SaveSettings(LastRegisteredPushNotificationChannelKey, value);
                _lastRegisteredPushNotificationChannel = value;
                RaisePropertyChanged(LastRegisteredPushNotificationChannelKey);
            }
        }

        /// <summary>
        /// When the stored value is null the cache stays null, so each read queries the store again
        /// until a date is set.
        /// </summary>
        public DateTime? LastRegisteredPushNotificationChannelOn
        {
            get
            {
                if (_lastRegisteredPushNotificationChannelOn == null)
                {
                    _lastRegisteredPushNotificationChannelOn = ApplicationSettingsStore.LoadSettings<DateTime?>(LastRegisteredPushNotificationChannelOnKey);
                }
                return _lastRegisteredPushNotificationChannelOn;
            }
            set
            {
                if (_lastRegisteredPushNotificationChannelOn == value) return;
                ApplicationSettingsStore.SaveSettings(LastRegisteredPushNotificationChannelOnKey, value);
                _lastRegisteredPushNotificationChannelOn = value;
                RaisePropertyChanged(LastRegisteredPushNotificationChannelOnKey);
            }
        }

        /// <summary>
        /// Goes through the setter, so an empty string is saved and a change is raised unless the
        /// cache already holds an empty string.
        /// </summary>
        public void ResetLastRegisteredPushNotificationChannel()
        {
            LastRegisteredPushNotificationChannel = string.Empty;
        }

        /// <summary>
        /// The setter writes the cache and the store every time, with no equality check or
        /// notification.
        /// </summary>
        public bool IsPumpingMigrationRequired
        {
            get
            {
                if (_isPumpingMigrationRequired == null)
                {
                    _isPumpingMigrationRequired = ApplicationSettingsStore.LoadSettings<bool>(IsPumpingMigrationRequiredKey);
                }
                return _isPumpingMigrationRequired.Value;
            }
            set
            {
                _isPumpingMigrationRequired = value;
                ApplicationSettingsStore.SaveSettings(IsPumpingMigrationRequiredKey, value);
            }
        }

        /// <summary>
        /// A stored null leaves the cache null, so reads keep going back to the store until a value
        /// is set.
        /// </summary>
        public Guid? MigratePumpingToFamilyId
        {
            get
            {
                if (_migratePumpingToFamilyId == null)
                {
                    _migratePumpingToFamilyId = ApplicationSettingsStore.LoadSettings<Guid?>(MigratePumpingToFamilyIdKey);
                }
                return _migratePumpingToFamilyId;
            }
            set
            {
                _migratePumpingToFamilyId = value;
                ApplicationSettingsStore.SaveSettings(MigratePumpingToFamilyIdKey, value);
            }
        }

        /// <summary>
        /// Cached after the first load. The setter always saves and raises no change.
        /// </summary>
        public Decimal DBVersion
        {
            get { _dbVersion = _dbVersion ?? ApplicationSettingsStore.LoadSettings<Decimal>("DBVersion"); return _dbVersion.Value; }
            set
            {
                ApplicationSettingsStore.SaveSettings("DBVersion", value);
                _dbVersion = value;
            }
        }

        /// <summary>
        /// Saves the cached DeviceInfo as it stands, for callers that edited the object the
        /// property returned. The DeviceInfo setter also calls this.
        /// </summary>
        public void SaveDeviceInfo()
        {
            ApplicationSettingsStore.SaveSettings(DeviceInfoKey, _deviceInfo);
        }

        /// <summary>
        /// Runtime state only, never saved. Both names are raised because
        /// LastSuccessfulSyncOnMessage shows different text while a sync is in progress.
        /// </summary>
        public bool IsBusySyncing
        {
            get { return _isBusySyncing; }
            set
            {
                if (_isBusySyncing == value) return;

                _isBusySyncing = value;
                RaisePropertyChanged("IsBusySyncing");
                RaisePropertyChanged("LastSuccessfulSyncOnMessage");
            }
        }

        /// <summary>
        /// While syncing, it returns fixed text. Otherwise it formats
        /// DeviceInfo.LastSuccessfulSyncOn with the "F" full date and long time pattern in the
        /// current UI culture. DeviceInfo is read before the busy check, so it is loaded either
        /// way.
        /// </summary>
        public string LastSuccessfulSyncOnMessage
        {
            get
            {
                var lastSync = DeviceInfo.LastSuccessfulSyncOn;

                if (_isBusySyncing)
                {
                    return "Syncing Now...";
                }

                return lastSync.ToString("F", CultureInfo.CurrentUICulture);
            }
        }

        /// <summary>
        /// Same shape as MarketingAnalytics: never null after a read, and the setter saves without
        /// a notification. SaveAppOpenAdSettings persists in-place edits and returns the store's
        /// task.
        /// </summary>
        public AppOpenAdSettings AppOpenAdSettings
        {
            get
            {
                if (_appOpenAdSettings == null)
                {
                    _appOpenAdSettings = ApplicationSettingsStore.LoadSettings<AppOpenAdSettings>(AppOpenAdSettingsKey);
                }

                if (_appOpenAdSettings == null)
                {
                    _appOpenAdSettings = new AppOpenAdSettings();
                }

                return _appOpenAdSettings;
            }
            set
            {
                if (value == _appOpenAdSettings) return;
                _appOpenAdSettings = value;
                ApplicationSettingsStore.SaveSettings(AppOpenAdSettingsKey, value);
            }
        }
        public Task SaveAppOpenAdSettings()
        {
            return ApplicationSettingsStore.SaveSettings(AppOpenAdSettingsKey, _appOpenAdSettings);
        }

        #endregion
    }
}
