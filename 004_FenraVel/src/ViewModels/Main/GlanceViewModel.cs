/*
 * Builds the data behind a summary screen of recent child-care records and exposes it through
 * bindable properties. RefreshGlanceItems works out a time window from the chosen range. It then
 * merges history streams from many per-type activity stores on a background scheduler into one
 * list and, when the stream completes, hands that list to GenerateGlanceItems. GenerateGlanceItems
 * turns each activity type into a card, builds HealthSummary through ProcessIllnessGlanceItems,
 * attaches reminder timing with UpdateNextOccurrences, folds baby-care cards into one group and
 * sorts the rest by the user's ranks. The finished cards are pushed into GlanceItems on the
 * dispatcher, and IsBusy, IsDataLoaded and the derived view-state properties are raised around
 * each refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Event.Components;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Common.PCL.ViewModels.Main.GlanceParts;
using FenraVel.Common.PCL.ViewModels.Main.GlanceParts.BabyCare;
using FenraVel.Common.PCL.ViewModels.Main.GlanceParts.GroupedParts;
using FenraVel.Common.PCL.ViewModels.Main.GlanceParts.Health;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.Models.BabyCare;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Event;
using FenraVel.Models.Event.ExtendedData;
using FenraVel.Models.Health;
using FenraVel.Models.InProcessActivity;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Reporting;
using FenraVel.Resx.Main;
using FenraVel.Resx.Settings.MenuItems;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.Main.GlanceParts;

namespace FenraVel.ViewModels.Main
{
    public class GlanceViewModel : BrimebexViewModelBase
    {
        /// <summary>
        /// Settings key under which the chosen date range is kept. The SelectedDateRange getter
        /// reads it once, lazily, and the setter writes it on every change.
        /// </summary>
        private const string GlanceSelectedDateRangeSettingsKey = "GlanceSelectedDateRanage";
        /// <summary>
        /// Name passed to RaisePropertyChanged after a refresh's cards reach the UI. It is not a
        /// real property, so listeners match on this string to learn that a refresh has finished.
        /// </summary>
        public const string RefreshGlanceItemsCompleteInpcKey = "RefreshGlanceItemsComplete";

        private readonly IContainerLocator _locator;
        private readonly IApplicationSettingsStore _appSettingsStore;
        private readonly IAppDependencyHelper _dependencyHelper;
        private readonly IActivityEventHelperFactory _activityEventHelperFactory;

        /// <summary>
        /// Subscription of the history load in progress. It is disposed at the start of each
        /// refresh, in the setup catch block and by StopLoadingHistory, so an earlier load stops
        /// delivering items and its completion callback.
        /// </summary>
        private IDisposable _disposableObservable;
        /// <summary>
        /// Unit used for every bottle-feeding total. Each refresh takes it from the first content
        /// item of the most recent bottle feeding, or from the account's metric setting when that
        /// feeding has no content items. When no bottle feeding exists at all, the previous value
        /// is kept.
        /// </summary>
        private bool _lastBottleFeedingIsMetric;
        private readonly IReminderEngine _reminderEngine;

        /// <summary>
        /// Family and child captured at the start of each refresh. The card builders and their
        /// in-process lookups read these fields instead of the settings, so the cards built in one
        /// refresh refer to the same selection.
        /// </summary>
        private Guid _currentFamilyId;
        private Guid _currentChildId;

        /// <summary>
        /// Menu items the user hid from the main page, re-read on every refresh.
        /// LoadHistoryForActivity checks this list when the merged stream is subscribed, so it must
        /// be assigned before the subscription starts.
        /// </summary>
        private List<ValidMenuItems> _activitiesToExclude;
        /// <summary>
        /// Family calculation settings, loaded at the top of GenerateGlanceItems.
        /// GenerateBreastFeedingGlanceItem reads them, so that builder may only run after the load
        /// has finished.
        /// </summary>
        private FamilyReportCalcSettings _calcSettings;

        #region Public Properties

        private List<DateRangeEnum> _dateRange;
        public List<DateRangeEnum> DateRange
        {
            // Choices offered for the range picker, created once on first read. GetStartDate also
            // handles Hours72, which this list does not offer.
            get { return _dateRange ?? (_dateRange = new List<DateRangeEnum> { DateRangeEnum.Hours12, DateRangeEnum.Hours24, DateRangeEnum.Today, DateRangeEnum.Hours48 }); }
        }

        private List<string> _glanceSections;
        public List<string> GlanceSections
        {
            // Section titles in index order. Index 0 matches IsDailyActivitiesSectionVisible and
            // index 1 matches IsHealthSectionVisible through SelectedSectionIndex.
            get { return _glanceSections ?? (_glanceSections = new List<string> { Locale_Glance.GlanceSection_Activities_Label, Locale_Glance.GlanceSection_Illness_Label }); }
        }

        private DateRangeEnum? _selectedDateRange;
        public DateRangeEnum SelectedDateRange
        {
            get
            {
                // Loaded lazily from the settings store on first read. A loaded value of zero, the
                // enum default, counts as not chosen and becomes Hours24.
                if (_selectedDateRange == null)
                {
                    _selectedDateRange = _appSettingsStore.LoadSettings<DateRangeEnum>(GlanceSelectedDateRangeSettingsKey);
                    if (_selectedDateRange == 0)
                    {
                        _selectedDateRange = DateRangeEnum.Hours24;
                    }
                }
                return _selectedDateRange.Value;
            }
            set
            {
                // Picking the range that is already selected does nothing: there is no save and no
                // reload.
                if (_selectedDateRange == value)
                {
                    return;
                }

                // The field is updated before RefreshGlanceItems runs because GetStartDate reads
                // SelectedDateRange. Every real change therefore persists the value and triggers a
                // full reload.
                _selectedDateRange = value;
                RaisePropertyChanged(nameof(SelectedDateRange));
                _appSettingsStore.SaveSettings(GlanceSelectedDateRangeSettingsKey, value);
                RefreshGlanceItems();
            }
        }

        private RangeObservableCollection<GlanceItem> _glanceItems;
        public RangeObservableCollection<GlanceItem> GlanceItems
        {
            // Created lazily. RefreshGlanceItems assigns null here, so the next read creates a
            // fresh empty collection, and the completion handler later fills it with
            // ClearWithAddRange.
            get { return _glanceItems ?? (_glanceItems = new RangeObservableCollection<GlanceItem>()); }
            set
            {
                if (_glanceItems == value)
                {
                    return;
                }

                _glanceItems = value;
                RaisePropertyChanged(nameof(GlanceItems));
            }
        }

        private HealthSummary _healthSummary;
        public HealthSummary HealthSummary
        {
            get { return _healthSummary; }
            set
            {
                // Compares by reference, so assigning a new summary always notifies listeners.
                // Assigning null at the start of a refresh clears the old summary.
                if (ReferenceEquals(value, _healthSummary))
                {
                    return;
                }
                _healthSummary = value;
                RaisePropertyChanged(nameof(HealthSummary));
            }
        }

        private int _selectedSectionIndex;
        public int SelectedSectionIndex
        {
            get { return _selectedSectionIndex; }
            set
            {
                if (value == _selectedSectionIndex)
                {
                    return;
                }
                _selectedSectionIndex = value;
                RaisePropertyChanged(nameof(SelectedSectionIndex));
                // Section visibility and view state are computed from the index, so their
                // notifications are raised as well.
                RaisePropertyChangedForViewState();
            }
        }

        private bool _isDataLoaded;
        public bool IsDataLoaded
        {
            get { return _isDataLoaded; }
            set
            {
                if (value == _isDataLoaded)
                {
                    return;
                }
                _isDataLoaded = value;
                RaisePropertyChanged(nameof(IsDataLoaded));
            }
        }

        public bool IsDailyActivitiesSectionVisible
        {
            // Unlike the health section, this one stays visible while a load is busy.
            get { return SelectedSectionIndex == 0; }
        }

        public bool IsHealthSectionVisible
        {
            // Hidden while busy because HealthSummary is set to null and rebuilt during each
            // refresh.
            get { return !IsBusy && SelectedSectionIndex == 1; }
        }

        
        public ViewStateEnum ViewState
        {
            get
            {
                // The state is chosen in priority order. For example, when not busy with zero
                // cards and ActivitiesRecordedCountDeprecated at 5, the result is NoItemsFound;
                // with the same cards and a count of 0, the result is WelcomeMessage.
                if(IsBusy)
                {
                    return ViewStateEnum.IsBusy;
                }
                if (GlanceItems.Count == 0)
                {
                    if (GlobalSettings.AppSettings.ActivitiesRecordedCountDeprecated == 0)
                    {
                        return ViewStateEnum.WelcomeMessage;
                    }

                    return ViewStateEnum.NoItemsFound;
                }
                return ViewStateEnum.DataLoaded;
            }
        }

        #endregion Public Properties

        #region Constructor

        public GlanceViewModel(INavigationService navigationService,
            IContainerLocator locator,
            IApplicationSettingsStore applicationSettingsStore,
            IAppDependencyHelper dependencyHelper,
            IActivityEventHelperFactory activityEventHelperFactory)
            : base(navigationService)
        {
            _locator = locator;
            _appSettingsStore = applicationSettingsStore;
            _dependencyHelper = dependencyHelper;
            _activityEventHelperFactory = activityEventHelperFactory;
            // The reminder engine comes from global services rather than from the constructor's
            // parameters. UpdateNextOccurrences uses it for every reminder lookup.
            _reminderEngine = GlobalServices.ReminderEngine;

            // Only design mode loads data here. Otherwise loading starts when RefreshGlanceItems
            // is called directly or when SelectedDateRange changes.
            if(IsInDesignMode)
            {
                RefreshGlanceItems();
            }
        }

        #endregion Constructor

        #region Public Methods

        public void RefreshGlanceItems()
        {
            // Setting busy and not loaded first makes ViewState report IsBusy while the old cards
            // are removed below.
            IsDataLoaded = false;
            IsBusy = true;
            RaisePropertyChangedForViewState();

            // Receives every activity emitted by this refresh's merged stream. The closures below
            // capture it, so each refresh fills its own list.
            List<IActivity> newList = new List<IActivity>();

            _disposableObservable?.Dispose();

            // The old cards are disposed before they are dropped. Assigning null then lets the
            // lazy getter hand out a new, empty collection.
            foreach (var glanceItem in GlanceItems)
            {
                glanceItem.Dispose();
            }
            GlanceItems = null;
            HealthSummary = null;

                // The remaining work runs on a thread-pool task, and the method returns without
                // waiting for it. Results arrive later through the subscription callbacks.
                Task.Run(() =>
                {
                    try
                    {
                        _activitiesToExclude = GlobalSettings.AppSettings.MainPageActivitiesToExclude;

                        // The most recent bottle feeding sets the unit for all bottle totals in
                        // this refresh, whether or not it falls inside the window.
                        var lastBottleFeeding = _locator.Container.Resolve<IChildActivityStore<BottleFeeding>>().LoadMostRecentActivity();
                        if(lastBottleFeeding != null)
                        {
                            _lastBottleFeedingIsMetric = lastBottleFeeding.ContentItems.Count > 0 ? lastBottleFeeding.ContentItems.First().IsMetric : GlobalSettings.AppSettings.UserAccount.UseMetric;
                        }

                        // A selected family and a selected child are required. If either is
                        // missing, the resulting exception is caught by the catch block below.
                        _currentFamilyId = GlobalSettings.AppSettings.SelectedFamily.FamilyId;
                        _currentChildId = GlobalSettings.AppSettings.SelectedChild.ChildId;

                        // Starting from an empty stream lets every store's stream be chained with
                        // the same Merge call.
                        IObservable<IActivity> observable = Observable.Empty<IActivity>();

                        // The window runs from GetStartDate to midnight at the start of tomorrow,
                        // so entries later today are included. For example, Hours12 at 14:00 gives
                        // 02:00 today up to 00:00 tomorrow.
                        DateTime startDate = GetStartDate();
                        DateTime endDate = DateTime.Today.AddDays(1);

                        // Merge interleaves items as each store produces them and completes only
                        // after every source completes. Pumping comes from a family store and the
                        // other types from child stores. The Sleeping query starts one day
                        // earlier, so a session that began before the window is available to
                        // CalculateAwakeTimes and the sleep overlap code can clip sessions that
                        // cross the window's start.
                        _disposableObservable = observable
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<BottleFeeding>>()))
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<BreastFeeding>>()))
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<DiaperChange>>()))                            
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IFamilyActivityStore<Pumping>>()))
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<SolidFoodFeeding>>()))
                            .Merge(LoadHistoryForActivity(startDate.AddDays(-1), endDate, _locator.Container.Resolve<IChildActivityStore<Sleeping>>()))
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<TummyTime>>()))
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Crying>>()))
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Illness>>()))
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Supplement>>()))
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<BathTime>>()))
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Massage>>()))
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<NailClipping>>()))
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Playtime>>()))
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<OralCare>>()))
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Outdoor>>()))
                            .Merge(LoadHistoryForActivity(startDate, endDate, _locator.Container.Resolve<IChildActivityStore<Reading>>()))
                            .SubscribeOn(System.Reactive.Concurrency.Scheduler.Default)
                            .Subscribe(
                                item =>
                                {
                                    // Rx delivers the OnNext calls of one subscription one at a
                                    // time, so these list adds never overlap.
                                    newList.Add(item);
                                },
                                exception =>
                                {
                                    // An error ends the stream. It is logged and busy is cleared
                                    // on the dispatcher, but GlanceItems stays empty, IsDataLoaded
                                    // stays false and the completion handler does not run.
                                    GlobalServices.Analytics?.TrackKnownErrorEvent("Glance.RefreshGlanceItems.Observable", exception);
                                    GlobalServices.DispatcherService.BeginInvoke(() =>
                                    {
                                        IsBusy = false;
                                    });
                                },
                                async () =>
                                {
                                    // The cards are built away from the UI thread from the
                                    // complete list and the same window used for the queries. Only
                                    // the collection and state updates below are marshalled to the
                                    // dispatcher.
                                    var glanceItems = await GenerateGlanceItems(newList, startDate, endDate).ConfigureAwait(false);
                                    await GlobalServices.DispatcherService.BeginInvoke(() =>
                                    {
                                        // Steps run in this order: fill the cards, clear busy,
                                        // raise the view state so ViewState leaves IsBusy, signal
                                        // completion through the custom key, and set IsDataLoaded
                                        // last.
                                        GlanceItems.ClearWithAddRange(glanceItems);
                                        IsBusy = false;
                                        RaisePropertyChangedForViewState();
                                        RaisePropertyChanged(RefreshGlanceItemsCompleteInpcKey);
                                        // HealthSummary is still null only when no illness fell in
                                        // the window, because ProcessIllnessGlanceItems runs only
                                        // when illnesses exist. The view therefore switches back
                                        // to the activities section.
                                        if (HealthSummary == null)
                                        {
                                            SelectedSectionIndex = 0;
                                        }
                                        IsDataLoaded = true;
                                    }).ConfigureAwait(false);
                                });
                    }
                    catch (Exception ex)
                    {
                        // Failures during setup, such as resolving stores or reading settings, are
                        // logged, and any subscription already created is disposed. Exceptions
                        // from that disposal are swallowed, so this handler never throws.
                        GlobalServices.Analytics?.TrackKnownErrorEvent("Glance.RefreshGlanceItems", ex);
                        try
                        {
                            _disposableObservable?.Dispose();
                        }
                        catch (Exception)
                        {
                            //Do nothing let go
                        }
                    }
                }).ConfigureAwait(false);
            
        }

        private DateTime GetStartDate()
        {
            // Today starts at midnight, and the hour ranges count back from now. Any other value
            // falls back to midnight today. For example, Hours48 at 09:30 on Wednesday gives 09:30
            // on Monday.
            switch (SelectedDateRange)
            {
                case DateRangeEnum.Today:
                    return DateTime.Today;
                case DateRangeEnum.Hours12:
                    return DateTime.Now.AddHours(-12);
                case DateRangeEnum.Hours24:
                    return DateTime.Now.AddHours(-24);
                case DateRangeEnum.Hours48:
                    return DateTime.Now.AddHours(-48);
                case DateRangeEnum.Hours72:
                    return DateTime.Now.AddHours(-72);
                default:
                    return DateTime.Today;
            }
        }

        private IObservable<IActivity> LoadHistoryForActivity<T>(DateTime startDate, DateTime endDate, IActivityStore<T> store) where T : IActivity
        {
            // Defer postpones the access and exclusion checks until subscription. That happens on
            // the default scheduler, after _activitiesToExclude has been set for this refresh.
            return Observable.Defer(() =>
            {
                var accessLevel = GlobalServices.SecurityAccessService.GetAccessLevelForActivityTypeCurrentFamilyAndUser(typeof(T));
                // An Unknown or NoAccess level yields no history, so no card is built for that
                // type.
                if (accessLevel == ActivityAccessLevelEnum.Unknown || accessLevel == ActivityAccessLevelEnum.NoAccess)
                {
                    return Observable.Empty<IActivity>();
                }

                // A type with no menu item cannot be excluded. Its history loads whenever access
                // allows it.
                MenuItem menuItem = _dependencyHelper.GetMenuItemForActivityType(typeof(T));
                if (menuItem != null && _activitiesToExclude.Any((i) => i == menuItem.MenuItemId))
                {
                    return Observable.Empty<IActivity>();
                }

                // Each store's items are cast to IActivity so streams of different activity types
                // can be merged into one.
                return store.LoadActivitiesByDateRange(startDate, endDate).Select(i => (IActivity)i);
            });
        }

        private async Task<List<GlanceItem>> GenerateGlanceItems(IList<IActivity> activities, DateTime startDate, DateTime endDate)
        {
            // This must come first because GenerateBreastFeedingGlanceItem reads _calcSettings.
            _calcSettings = await GlobalSettings.FamilySettingsStore.GetCalcSettings(_currentFamilyId).ConfigureAwait(false);
            
            List<GlanceItem> glanceItems = new List<GlanceItem>();

            //if the bottle feeding information is not available just dont display them
            List<BottleFeeding> bottleFeedingActivities = activities.OfType<BottleFeeding>().ToList();
            if (bottleFeedingActivities.Any())
            {
               glanceItems.Add(GenerateBottleFeedingGlanceItem(bottleFeedingActivities));
            }

            List<DiaperChange> diaperChangeActivities = activities.OfType<DiaperChange>().ToList();
            if (diaperChangeActivities.Any())
            {
                glanceItems.Add(GenerateDiaperChangeGlanceItem(diaperChangeActivities));
            }

            IActivity inProcessBreastFeeding = null;
            List<BreastFeeding> breastFeedingActivities = activities.OfType<BreastFeeding>().ToList();
            if (breastFeedingActivities.Any())
            {
                // The in-process breastfeeding session is looked up only when breastfeeding exists
                // in the window. The same result later decides whether the combined feedings card
                // is kept.
                inProcessBreastFeeding = _dependencyHelper.GetInProcessActivityIfExists(ValidMenuItems.BreastFeeding, _currentFamilyId, _currentChildId);
                glanceItems.Add(GenerateBreastFeedingGlanceItem(breastFeedingActivities, inProcessBreastFeeding));
            }

            List<Pumping> pumpingActivities = activities.OfType<Pumping>().ToList();
            if (pumpingActivities.Any())
            {
                glanceItems.Add(GeneratePumpingGlanceItem(pumpingActivities));
            }

            List<Sleeping> sleepingActivities = activities.OfType<Sleeping>().ToList();
            if (sleepingActivities.Any())
            {
                // The sleeping builder receives startDate because its history reaches one day
                // before the window, and it clips or filters sessions against that start.
                glanceItems.Add(GenerateSleepingGlanceItem(sleepingActivities, startDate));
            }

            List<SolidFoodFeeding> solidFoodFeedingActivities = activities.OfType<SolidFoodFeeding>().ToList();
            if (solidFoodFeedingActivities.Any())
            {
                glanceItems.Add(GenerateSolidFoodFeedingGlanceItem(solidFoodFeedingActivities));
            }

            List<TummyTime> tummyTimeActivities = activities.OfType<TummyTime>().ToList();
            if (tummyTimeActivities.Any())
            {
                glanceItems.Add(GenerateTummyTimeGlanceItem(tummyTimeActivities));
            }

            List<Crying> cryingActivity = activities.OfType<Crying>().ToList();
            if (cryingActivity.Any())
            {
                glanceItems.Add(GenerateCryingGlanceItem(cryingActivity));
            }

            List<Illness> illnessActivities = activities.OfType<Illness>().ToList();
            if (illnessActivities.Any())
            {
                // Illnesses go into HealthSummary rather than into the card list. Diaper changes
                // are passed along so the temperature summary can show the last diaper that was
                // not dry.
                await ProcessIllnessGlanceItems(illnessActivities, diaperChangeActivities);
            }

            List<Supplement> supplementActivities = activities.OfType<Supplement>().ToList();
            if (supplementActivities.Any())
            {
                glanceItems.Add(GenerateSupplementGlanceItem(supplementActivities));
            }

            List<BathTime> bathTimeActivities = activities.OfType<BathTime>().ToList();
            if (bathTimeActivities.Any())
            {
                glanceItems.Add(GenerateBathTimeGlanceItem(bathTimeActivities));
            }

            List<Massage> massageActivities = activities.OfType<Massage>().ToList();
            if (massageActivities.Any())
            {
                glanceItems.Add(GenerateMassageGlanceItem(massageActivities));
            }

            List<NailClipping> nailClippingActivities = activities.OfType<NailClipping>().ToList();
            if (nailClippingActivities.Any())
            {
                glanceItems.Add(GenerateNailClippingGlanceItem(nailClippingActivities));
            }

            List<Playtime> playtimeActivities = activities.OfType<Playtime>().ToList();
            if (playtimeActivities.Any())
            {
                glanceItems.Add(GeneratePlaytimeGlanceItem(playtimeActivities));
            }

            List<OralCare> oralCareActivities = activities.OfType<OralCare>().ToList();
            if (oralCareActivities.Any())
            {
                glanceItems.Add(GenerateOralCareGlanceItem(oralCareActivities));
            }

            List<Outdoor> outdoorActivities = activities.OfType<Outdoor>().ToList();
            if (outdoorActivities.Any())
            {
                glanceItems.Add(GenerateOutdoorGlanceItem(outdoorActivities));
            }

            List<Reading> readingActivities = activities.OfType<Reading>().ToList();
            if (readingActivities.Any())
            {
                glanceItems.Add(GenerateReadingGlanceItem(readingActivities));
            }

            // The feeding cards are gathered before reminders are attached. The combined card is
            // built only outside the demo version and only when the user setting enables it.
            List<GlanceItem> allFeedingsGlanceItems = glanceItems.Where(g => g is BottleFeedingGlanceItem || g is BreastFeedingGlanceItem || g is SolidFoodFeedingGlanceItem).ToList();
            if (allFeedingsGlanceItems.Any() && !GlobalSettings.IsDemoVersion && GlobalSettings.AppSettings.ShowAllFeedingsGlanceItem)
            {
                glanceItems.Add(GenerateAllFeedingsGlanceItem(allFeedingsGlanceItems));
            }
            
            // Reminder data is attached to every card, including the combined feedings card,
            // before that card's fate is decided, because the decision reads HasEvent and
            // NextOccurrence.
            await UpdateNextOccurrences(glanceItems);

            GlanceItem allFeedings = glanceItems.FirstOrDefault(g => g is AllFeedingsGlanceItem);
            if (allFeedings != null)
            {
                // This is true when exactly one feeding type is present, in which case the
                // combined card would repeat that single card.
                var showAllFeedingsGlanceItem = allFeedingsGlanceItems.Select(g => g.GetType()).Distinct().Count() == 1;
                var isBreastFeedingInProgress = inProcessBreastFeeding != null;
                var allFeedingsReminderIsActive = allFeedings.HasEvent;

                // When NextOccurrence is null, the lifted comparison yields false, so having no
                // reminder counts as not due soon.
                var reminderIsDueSoon = (DateTime.Now.AddMinutes(10) > allFeedings.NextOccurrence);

                // Examples: with only breastfeeding present, no session running and no reminder,
                // the card is removed. With breastfeeding running and the next reminder 30 minutes
                // away, it is removed; with the reminder 5 minutes away, it is kept. With two
                // feeding types, no session running and no reminder, it is kept.
                if (
                    (showAllFeedingsGlanceItem && !isBreastFeedingInProgress && !allFeedingsReminderIsActive)
                    || (isBreastFeedingInProgress && !reminderIsDueSoon)
                    )
                {
                    glanceItems.Remove(allFeedings);
                }
            }

            glanceItems = glanceItems.OrderBy((i) => i.ActivityName).ToList();

            // The cards of the seven baby-care types are pulled out of the list and replaced by
            // one group card below.
            List<GlanceItem> babyCareItems = glanceItems.Where(g => g.DisplayDetailsMenuItem == ValidMenuItems.BathTime
                                                                 || g.DisplayDetailsMenuItem == ValidMenuItems.Massage
                                                                 || g.DisplayDetailsMenuItem == ValidMenuItems.NailClipping
                                                                 || g.DisplayDetailsMenuItem == ValidMenuItems.Playtime
                                                                 || g.DisplayDetailsMenuItem == ValidMenuItems.OralCare
                                                                 || g.DisplayDetailsMenuItem == ValidMenuItems.Outdoor
                                                                 || g.DisplayDetailsMenuItem == ValidMenuItems.Reading).ToList();

            if (babyCareItems.Any())
            {
                // The group's members are listed newest first. Reminders are marked unavailable
                // for the group itself, although the loop below may still copy reminder details
                // from a member.
                BabyCareGlanceItem babyCareGlanceItem = new BabyCareGlanceItem
                {
                    ActivityName = Locale_MenuItems.BabyCare_All,
                    DisplayDetailsMenuItem = ValidMenuItems.AllBabyCare,
                    BabyCareActivityItems = babyCareItems.OrderByDescending(i => i.LastOccurredOn).ToList(),
                    IsEventReminderAvailable = false,
                };

                // The combined baby-care card takes the earliest reminder time among its members.
                // Each member card is then removed so it appears only inside the group.
                foreach (var babyCareItem in babyCareItems)
                {
                    if (babyCareItem.HasEvent && babyCareItem.NextOccurrence.HasValue)
                    {
                        if (!babyCareGlanceItem.NextOccurrence.HasValue || babyCareItem.NextOccurrence.Value < babyCareGlanceItem.NextOccurrence.Value)
                        {
                            babyCareGlanceItem.NextOccurrence = babyCareItem.NextOccurrence;
                            babyCareGlanceItem.HasEvent = babyCareItem.HasEvent;
                            babyCareGlanceItem.RelatedEvent = babyCareItem.RelatedEvent;
                            babyCareGlanceItem.StartOfNextActivePeriodAt = babyCareItem.StartOfNextActivePeriodAt;
                        }
                    }

                    glanceItems.Remove(babyCareItem);
                }

                glanceItems.Add(babyCareGlanceItem);
            }

            //order the glance items
            var sortSettings = GlobalSettings.AppSettings.GlanceSortingMenuItemParts;
            // Ranks come from the user's sort settings, and a card without a rank gets 99, so it
            // follows cards ranked lower. Equal ranks fall back to name order. For example, ranks
            // 2 and 1 plus an unranked card give the order: rank 1, rank 2, unranked.
            glanceItems = glanceItems
                .OrderBy(g => sortSettings.FirstOrDefault(m => m?.MenuItemId == g.DisplayDetailsMenuItem)?.Rank ?? 99)
                .ThenBy(g => g.ActivityName)
                .ToList();

            return glanceItems;
        }

        private async Task UpdateNextOccurrences(List<GlanceItem> glanceItems)
        {
            // With no active events, the method returns without touching any card, so each card
            // keeps the reminder values its builder gave it.
            var events = await _reminderEngine.GetActiveEventsAsnyc();
            if (events.Count == 0)
            {
                return;
            }

            var reminders = await _reminderEngine.GetAllRemindersAsnyc();

            // Family and child are read from settings here, while the in-process lookup below
            // pairs the captured _currentFamilyId with this childId.
            var familyId = GlobalSettings.AppSettings.SelectedFamily.FamilyId;
            var childId = GlobalSettings.AppSettings.SelectedChild.ChildId;

            foreach (var glanceItem in glanceItems)
            {
                // The menu item's activity type tells whether an event is matched by family, by
                // child or by user.
                var menuItem = _dependencyHelper.GetMenuItemForValidMenuItem(glanceItem.DisplayDetailsMenuItem);

                var eventsForGlanceItem = events.Where(e => 
                {
                    // An event matches when it has the same menu item and its scope fits: family
                    // events need the same family id, child events need the same child id, and
                    // user events match whatever the ids are. The && binds tighter than ||, so the
                    // parentheses group the three scope tests.
                    if (e.MenuItem == glanceItem.DisplayDetailsMenuItem &&
                    (menuItem.ActivityType == ActivityType.Family && e.FamilyId == familyId
                    || menuItem.ActivityType == ActivityType.Child && e.ChildId == childId
                    || menuItem.ActivityType == ActivityType.User))
                    {
                        return true;
                    }
                    return false;
                }).ToList();
                // A card with no matching event is skipped and gets no reminder data.
                if (eventsForGlanceItem.Count == 0)
                {
                    continue;
                }

                var activityEventHelper = _activityEventHelperFactory.GetHelperForMenuItemId(menuItem.MenuItemId);

                //ILLNESS MEDICATION HANDLING ****BEGIN**** This bit of code will separate Illness Medication based on the specific medication
                if (glanceItem.DisplayDetailsMenuItem == ValidMenuItems.Illness &&
                    glanceItem is IllnessMedicationGlanceItem)
                {
                    //if the glance item type is illness medication then wew need to further filter the event based on the specific medication
                    var groupedEvents = new List<Event>();
                    // A medication card keeps only the events whose extended data lists its
                    // medication. Events whose data cannot be deserialized are ignored, and if no
                    // event matches, the card is skipped.
                    IllnessMedicationGlanceItem illnessGlanceItem = (IllnessMedicationGlanceItem) glanceItem;
                    foreach (var evnt in eventsForGlanceItem)
                    {
                        try
                        {
                            var medications = _dependencyHelper.Deserialize<IllnessExtendedEventData>(evnt.ExtendedActivityData).MedicationUsages
                                .Select(u => u.Medication).ToList();

                            if (medications.Any(m => m == illnessGlanceItem.Medication))
                            {
                                groupedEvents.Add(evnt);
                            }

                        }
                        catch (Exception)
                        {
                            //if it doesnt have any medications do nothing
                        }
                    }

                    if (!groupedEvents.Any())
                    {
                        continue;
                    }
                    eventsForGlanceItem = groupedEvents;
                }
                //ILLNESS MEDICATION HANDLING ****END****

                glanceItem.HasEvent = true;

                // HasEvent, set just above, stays true even when the later steps find no next
                // occurrence.
                NextOccurrenceDetails nextOccurrence = null;

                // A running session changes which events apply and anchors the calculation at the
                // session's start.
                var inProcessActivity = _dependencyHelper.GetInProcessActivityIfExists(glanceItem.DisplayDetailsMenuItem, _currentFamilyId, childId);

                // Helpers with custom filtering compute each event separately from that event's
                // own most recent activity, and the earliest result wins. For example, if event A
                // gives 14:00 and event B gives 13:30, B is chosen. This path is used only when no
                // session is running.
                if (activityEventHelper.HasCustomMostRecentFiltering && inProcessActivity == null)
                {
                    foreach (var evnt in eventsForGlanceItem)
                    {
                        var activity = activityEventHelper.GetMostRecentActivity(evnt);
                        if (activity != null)
                        {
                            var nextOccurrenceForEvent = _reminderEngine.GetNextOccurrenceDetails(new List<Event> { evnt }, reminders, glanceItem.DisplayDetailsMenuItem, activity, familyId, childId, activityEventHelper, null);
                            if (nextOccurrenceForEvent != null)
                            {
                                if (nextOccurrence == null || nextOccurrence.NextOccurrence > nextOccurrenceForEvent.NextOccurrence)
                                {
                                    nextOccurrence = nextOccurrenceForEvent;
                                }
                            }
                        }
                    }

                    if (nextOccurrence != null)
                    {
                        var relatedEvent = nextOccurrence.Event;
                        glanceItem.RelatedEvent = relatedEvent;

                        // The extended detail labels are filled only from the event that produced
                        // the chosen occurrence.
                        if (activityEventHelper.HasExtendedActivityDataDetailsLabel)
                        {
                            glanceItem.HasEventExtendedDetails = true;
                            glanceItem.ShowEventExtendedDetailsLabel = activityEventHelper.ShowExtendedActivityDataDetailsInGlance;
                            glanceItem.EventExtendedDetailsLabel = activityEventHelper.GetGlanceExtendedDetailsLabel();
                            glanceItem.EventExtendedDetails = activityEventHelper.GetExtendedDataDetailsLabel(relatedEvent.ExtendedActivityData);
                        }
                    }
                    
                    
                }
                else
                {
                    // The card gets no next occurrence when a session is running and every event
                    // counts from the activity's start, or when none is running and every event
                    // counts from its end. A mixed set of events falls through to the calculation.
                    if (inProcessActivity != null && eventsForGlanceItem.All(e => e.RecurringEventIntervalStartMethod == IntervalStartMethod.ActivityStartedAt))
                    {
                        continue;
                    }
                    if (inProcessActivity == null && eventsForGlanceItem.All(e => e.RecurringEventIntervalStartMethod == IntervalStartMethod.ActivityEndedAt))
                    {
                        continue;
                    }

                    // Otherwise a single calculation covers all matching events. It is anchored on
                    // the card's last activity and, when a session is running, on that session's
                    // start.
                    nextOccurrence = _reminderEngine.GetNextOccurrenceDetails(
                                                                eventsForGlanceItem,
                                                                reminders, 
                                                                glanceItem.DisplayDetailsMenuItem, 
                                                                glanceItem.LastOccurredActivity, 
                                                                familyId, 
                                                                childId, 
                                                                activityEventHelper, 
                                                                inProcessActivity?.OccurredDate);
                }

                // Start of the next active period for these events; it may be null.
                var startOfNextActivePeriodAt = _reminderEngine.GetStartOfNextActivePeriod(
                                                                    eventsForGlanceItem,
                                                                    glanceItem.DisplayDetailsMenuItem, 
                                                                    familyId, 
                                                                    childId);

                if (nextOccurrence != null)
                {
                    // The next occurrence is shown only when no active period is pending or the
                    // occurrence comes before that period starts. For example, a next occurrence
                    // at 15:00 with a period starting at 18:00 sets NextOccurrence to 15:00; an
                    // occurrence at 19:00 instead leaves the card with StartOfNextActivePeriodAt
                    // at 18:00.
                    if (!startOfNextActivePeriodAt.HasValue || (startOfNextActivePeriodAt.HasValue && startOfNextActivePeriodAt.Value > nextOccurrence.NextOccurrence))
                    {
                        glanceItem.NextOccurrence = nextOccurrence.NextOccurrence;
                        var reminder = nextOccurrence.Reminder;
                        if (reminder != null)
                        {
                            glanceItem.IsEventReminderActive = reminder.IsActive;
                        }
                        continue;
                    }
                }

                // This is reached when there is no occurrence or the occurrence falls after the
                // active period starts. The value assigned may be null.
                glanceItem.StartOfNextActivePeriodAt = startOfNextActivePeriodAt;
            }
        }

        private BottleFeedingGlanceItem GenerateBottleFeedingGlanceItem(IList<BottleFeeding> activities)
        {
            // Content items from every feeding in the window, pooled so they can be grouped by
            // their contents.
            var contents = activities.SelectMany(a => a.ContentItems).ToList();

            BottleFeeding last = activities.OrderByDescending(a => a.OccurredDate).First();
            
            // Each group sums its amounts converted to the last feeding's unit through
            // MathHelpers.NormalizeAmount, and its Count counts content items, not feedings.
            BottleFeedingGlanceItem item = new BottleFeedingGlanceItem
            {
                ActivityName = Locale_MenuItems.DailyActivity_Bottle_Feeding,
                DisplayDetailsMenuItem = ValidMenuItems.BottleFeeding,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate,
                BottleFeedings = contents.OrderBy(a => a.Contents).GroupBy(a => a.Contents).Select(g => new GroupedBottleFeedingPart
                {
                    Contents = g.Key,
                    Amount  = g.Sum(ga => MathHelpers.NormalizeAmount(ga.Amount, ga.IsMetric, _lastBottleFeedingIsMetric)),
                    Count = g.Count(),
                    IsMetric = _lastBottleFeedingIsMetric
                }).ToList()
            };

            // The summary Count counts feedings. For example, three feedings, one of them with two
            // content items, give a summary Count of 3 while the group counts add up to 4.
            item.SummaryFeedingGroup = new GroupedBottleFeedingPart
            {
                Amount = contents.Sum(c => MathHelpers.NormalizeAmount(c.Amount, c.IsMetric, _lastBottleFeedingIsMetric)),
                Count = activities.Count,
                IsMetric = _lastBottleFeedingIsMetric
            };

            // The card is marked as a single group when every content item had the same contents.
            if (item.BottleFeedings.Count == 1)
            {
                item.IsSingleGroup = true;
            }

            return item;
        }

        private DiaperChangeGlanceItem GenerateDiaperChangeGlanceItem(IList<DiaperChange> activities)
        {
            // Wet also counts open-air accidents, whatever their Type. Dry, Dirty and WetAndDirty
            // count only their own Type.
            DiaperChange last = activities.OrderByDescending(a => a.OccurredDate).First();

            return new DiaperChangeGlanceItem
            {
                ActivityName = Locale_MenuItems.DailyActivity_Diaper_Change,
                DisplayDetailsMenuItem = ValidMenuItems.Diaper,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate,
                Dry = activities.Count(a => a.Type == DiaperChangeTypeEnum.Dry),
                Wet = activities.Count(a => a.Type == DiaperChangeTypeEnum.Wet) + activities.Count(a => a.IsOpenAirAccident),
                Dirty = activities.Count(a => a.Type == DiaperChangeTypeEnum.Dirty),
                WetAndDirty = activities.Count(a => a.Type == DiaperChangeTypeEnum.WetAndDirty)
            };
        }

        private BreastFeedingGlanceItem GenerateBreastFeedingGlanceItem(IList<BreastFeeding> activities, IActivity inProcessBreastFeeding)
        {
            BreastFeeding last = activities.OrderByDescending(a => a.OccurredDate).First();
            // The breast shown as last used comes from the most recent feeding in the window.
            BreastEnum lastUsedBreast = last.LastUsedBreast;

            BreastFeedingGlanceItem item = new BreastFeedingGlanceItem
            {
                ActivityName = Locale_MenuItems.DailyActivity_Breast_Feeding,
                DisplayDetailsMenuItem = ValidMenuItems.BreastFeeding,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate,
                Count = activities.Count,
                LeftBreastLength = new TimeSpan(0, 0, activities.Sum(a => a.LeftBreastSessionLengthInSeconds)),
                RightBreastLength = new TimeSpan(0, 0, activities.Sum(a => a.RightBreastSessionLengthInSeconds)),
                LastUsedBreast = lastUsedBreast,
                IsInProcessSessionActive = inProcessBreastFeeding != null,
                ActiveSessionStartedAt = inProcessBreastFeeding?.OccurredDate
            };

            // EndedAt is set only when intervals run from the end of one feeding to the start of
            // the next. When the feeding has no end time, it falls back to the start plus
            // TotalSessionLength seconds; for example, a start at 10:00 with 900 seconds gives
            // 10:15.
            if (_calcSettings.CalculateBreastFeedingIntervalMethod == CalculateActivityIntervalMethodEnum.PreviousEndToNextStart)
            {
                item.EndedAt = last.EndedAt ?? last.OccurredDate.AddSeconds(last.TotalSessionLength);
            }

            return item;
        }

        private PumpingGlanceItem GeneratePumpingGlanceItem(IList<Pumping> activities)
        {
            // Pumping amounts are converted to the account's metric setting, unlike bottle totals,
            // which follow the last bottle feeding's unit.
            bool defaultMetric = GlobalSettings.AppSettings.UserAccount.UseMetric;

            // Pumping is stored per family, so the in-process lookup passes Guid.Empty as the
            // child.
            IActivity inProcessPumping = _dependencyHelper.GetInProcessActivityIfExists(ValidMenuItems.Pumping, _currentFamilyId, Guid.Empty);

            Pumping last = activities.OrderByDescending(a => a.OccurredDate).First();

            PumpingGlanceItem item = new PumpingGlanceItem
            {
                ActivityName = Locale_MenuItems.DailyActivity_Pumping,
                DisplayDetailsMenuItem = ValidMenuItems.Pumping,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate,
                Count = activities.Count,
                LeftLength = new TimeSpan(0, 0, activities.Sum(a => a.LeftSessionLengthInSeconds)),
                RightLength = new TimeSpan(0, 0, activities.Sum(a => a.RightSessionLengthInSeconds)),
                LeftAmount = activities.Sum(a => MathHelpers.NormalizeAmount(a.LeftAmount, a.IsMetric, defaultMetric)),
                RightAmount = activities.Sum(a => MathHelpers.NormalizeAmount(a.RightAmount, a.IsMetric, defaultMetric)),
                IsInProcessSessionActive = inProcessPumping != null,
                ActiveSessionStartedAt = inProcessPumping?.OccurredDate
            };

            return item;
        }

        private SleepingGlanceItem GenerateSleepingGlanceItem(IList<Sleeping> activities, DateTime startDate)
        {
            Sleeping last = activities.OrderByDescending(a => a.OccurredDate).First();

            SleepingGlanceItem sleepingGlanceItem = new SleepingGlanceItem
            {
                ActivityName = Locale_MenuItems.DailyActivity_Sleeping,
                DisplayDetailsMenuItem = ValidMenuItems.Sleeping,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate,
                AwakeSince = last.EndedAt
            };

            #region HELPER

            /// <summary>
            /// Calculates how much of the sleep session is within the current reporting period (NOW - startDate) exclusing interruptions within this timeframe (e.g. sleep is not counted if baby is awake)
            /// </summary>
            TimeSpan OverlapInReportingPeriodExcludingInterruptions(Sleeping session, DateTime periodStart, DateTime periodEnd)
            {
                // The session is clipped to the period, and then interruptions clipped to that
                // overlap are subtracted. For example, sleep from 22:00 to 06:00 with a period
                // from 02:00 to 08:00 overlaps for 4 hours, and an interruption from 03:00 to
                // 03:30 leaves 3 hours 30 minutes. Interruptions without both ends are ignored.
                DateTime sleepStart = session.OccurredDate;
                DateTime sleepEnd = session.EndedAt;

                DateTime overlapStart = sleepStart < periodStart ? periodStart : sleepStart;
                DateTime overlapEnd = sleepEnd > periodEnd ? periodEnd : sleepEnd;

                TimeSpan overlapSpan = overlapEnd - overlapStart;
                if (overlapSpan <= TimeSpan.Zero)
                {
                    return TimeSpan.Zero;
                }

                double totalSecondsInOverlap = overlapSpan.TotalSeconds;

                if (session.Interruptions != null)
                {
                    foreach (SleepingInterruption interruption in session.Interruptions)
                    {
                        if (interruption.Began.HasValue && interruption.Ended.HasValue)
                        {
                            DateTime intbg = interruption.Began.Value;
                            DateTime inten = interruption.Ended.Value;

                            DateTime interruptionStart = intbg < overlapStart ? overlapStart : intbg;
                            DateTime interruptionEnd = inten > overlapEnd ? overlapEnd : inten;

                            TimeSpan interruptionSpan = interruptionEnd - interruptionStart;
                            if (interruptionSpan > TimeSpan.Zero)
                            {
                                totalSecondsInOverlap -= interruptionSpan.TotalSeconds;
                            }
                        }
                    }
                }

                // The interruptions can add up to more than the overlap when they overlap one
                // another, so the result is floored at zero.
                if (totalSecondsInOverlap < 0)
                {
                    totalSecondsInOverlap = 0;
                }

                return TimeSpan.FromSeconds(totalSecondsInOverlap);
            }

            #endregion


            // With partial sessions enabled, sessions that cross the window's start count only for
            // their part inside the window. Otherwise the whole-session rules in the else branch
            // apply.
            if (GlobalSettings.AppSettings.IncludePartialSleepSessionsInGlance)
            {
                DateTime now = DateTime.Now;

                // A nap touches the window when it ended at or after the window's start and began
                // no later than now.
                var napsInRange = activities.Where(a => a.SleepType == SleepTypeEnum.Nap)
                                            .Where(a => a.EndedAt >= startDate && a.OccurredDate <= now)
                                            .ToList();

                double napCount = 0;
                int napSeconds = 0;

                foreach (var nap in napsInRange)
                {
                    TimeSpan amountBelongingToReportingPeriod = OverlapInReportingPeriodExcludingInterruptions(nap, startDate, now);

                    if(amountBelongingToReportingPeriod > TimeSpan.Zero)
                    {
                        TimeSpan fullSessionSpan = nap.EndedAt - nap.OccurredDate;
                        double fullSessionSeconds = fullSessionSpan.TotalSeconds;

                        // A nap counts fractionally by the share of its full length that lies in
                        // the window, with the full length still including interruptions. For
                        // example, a nap from 13:00 to 14:00 with the window starting at 13:30 and
                        // no interruptions adds 1800/3600 = 0.5. A nap with zero overlap never
                        // reaches this division.
                        double countFragment = amountBelongingToReportingPeriod.TotalSeconds / fullSessionSeconds;
                        napCount += countFragment;

                        napSeconds += (int)amountBelongingToReportingPeriod.TotalSeconds;
                    }
                }

                // The count is rounded to one decimal place; for example, 0.5 plus 0.33 gives 0.8.
                napCount = Math.Round(napCount, 1);

                sleepingGlanceItem.NapCount = napCount;
                sleepingGlanceItem.NapLength = new TimeSpan(0, 0, napSeconds);

                //overnights
                var overnightsInRange = activities.Where(a => a.SleepType == SleepTypeEnum.NightSleep)
                                          .Where(a => a.EndedAt >= startDate && a.OccurredDate <= now)
                                          .ToList();

                int overnightSeconds = 0;

                // Night sleep contributes only its clipped length; it has no fractional count.
                foreach (var overnight in overnightsInRange)
                {
                    TimeSpan amountBelongingToReportingPeriod = OverlapInReportingPeriodExcludingInterruptions(overnight, startDate, now);
                    overnightSeconds += (int)amountBelongingToReportingPeriod.TotalSeconds;
                }

                sleepingGlanceItem.OvernightLength = new TimeSpan(0, 0, overnightSeconds);
            }
            else 
            {

            // Whole-session mode counts a nap only if it started inside the window, at its full
            // length. Night sleep counts at full length whenever it ended inside the window, even
            // if it started earlier.
            sleepingGlanceItem.NapCount = activities.Where(a => a.OccurredDate >= startDate).Count(a => a.SleepType == SleepTypeEnum.Nap);
                sleepingGlanceItem.NapLength = new TimeSpan(0, 0, activities.Where(a => a.OccurredDate >= startDate && a.SleepType == SleepTypeEnum.Nap).Sum(a => a.SessionLengthInSeconds));
            
            sleepingGlanceItem.OvernightLength = new TimeSpan(0, 0, activities.Where(a => a.SleepType == SleepTypeEnum.NightSleep && a.EndedAt >= startDate).Sum(a => a.SessionLengthInSeconds));
            }

            InProcessSleeping inProcessSleeping = null;
            // A running sleep timer for the current child marks the card as sleeping since the
            // timer's start.
            var store = _locator.Container.Resolve<IInProcessChildActivityStore<InProcessSleeping, Sleeping>>();
            if (store != null)
            {
                inProcessSleeping = store.LoadByChildId(_currentChildId);
                if (inProcessSleeping != null)
                {
                    sleepingGlanceItem.IsSleeping = true;
                    sleepingGlanceItem.SleepingSince = inProcessSleeping.SleepTimer.StartTime;
                    sleepingGlanceItem.IsInProcessSessionActive = true;
                }
            }

            if(GlobalSettings.AppSettings.ShowAwakeWindowDetailsInGlance)
            {
                // Awake details are computed only when the setting is on. The running session is
                // passed along so open and in-progress gaps can be handled.
                CalculateAwakeTimes(sleepingGlanceItem, activities, startDate, inProcessSleeping);
            }            

            return sleepingGlanceItem;
        }

        private void CalculateAwakeTimes(SleepingGlanceItem sleepingGlanceItem, IList<Sleeping> activities, DateTime startDate, InProcessSleeping inProcessSleeping)
        {
            // The total adds the gap after the session that began before the window, the gaps
            // between in-window sessions, the open stretch since the last session and interruption
            // time. The average covers only completed gaps.
            DateTime currentTime = DateTime.Now;
            DateTime? inProgressSleepEndedAt = inProcessSleeping?.SleepTimer?.StartTime;

            //We are looking for 2 parameters
            //1. Total Awake time in the overall period (can be today, past few hours etc.)
            //2. Average awake time in the overall period (can be today, past few hours etc.)
            var firstSleepSession = activities.Where(a => a.OccurredDate < startDate).OrderByDescending(a => a.OccurredDate).FirstOrDefault();

            // Sessions that started inside the window and no later than now, in chronological
            // order, so neighbouring entries form the gaps.
            var sleepingActivities = activities.Where(a => a.OccurredDate >= startDate && a.OccurredDate <= currentTime).OrderBy(a => a.OccurredDate).ToList();
            List<TimeSpan> awakeTimes = new List<TimeSpan>();
            var totalAwakeTime = TimeSpan.Zero;
            int awakeCount = 0;

            // Adds interruption time, clipped to the given bounds, into totalAwakeTime.
            // Interruptions without both ends are ignored, and a null list counts as empty.
            void AccumulateInterruptionsInWindow(IEnumerable<SleepingInterruption> interruptions, DateTime clampStart, DateTime clampEnd)
            {
                foreach (SleepingInterruption interruption in interruptions ?? Enumerable.Empty<SleepingInterruption>())
                {
                    if (interruption.Began.HasValue && interruption.Ended.HasValue)
                    {
                        DateTime began = interruption.Began.Value;
                        DateTime ended = interruption.Ended.Value;

                        DateTime interruptionStart = began < clampStart ? clampStart : began;
                        DateTime interruptionEnd = ended > clampEnd ? clampEnd : ended;

                        if (interruptionEnd > interruptionStart)
                        {
                            totalAwakeTime += interruptionEnd - interruptionStart;
                        }
                    }
                }
            }

            
            // This handles the gap after the latest session that started before the window. For
            // example, with sleep from 22:00 to 01:00, the window starting at 02:00 and the next
            // sleep at 09:00, the gap is 8 hours, but only 7 hours (02:00 to 09:00) count toward
            // the total; the full 8 hours go to the average.
            if (firstSleepSession != null)
            {
                DateTime firstAwakeStart = firstSleepSession.EndedAt;
                
                
                DateTime? firstAwakeEnd = sleepingActivities.Where(a => a.OccurredDate > firstAwakeStart).OrderBy(a => a.OccurredDate).FirstOrDefault()?.OccurredDate;
                // The gap ends at the next in-window session's start, or else at the running sleep
                // timer's start, or else now.
                DateTime firstAwakeEndDate = firstAwakeEnd ?? inProgressSleepEndedAt ?? currentTime;

                TimeSpan firstAwakeTime = firstAwakeEndDate - firstAwakeStart;
                if (firstAwakeTime > TimeSpan.Zero)
                {
                    if (firstAwakeStart < startDate)
                    {
                        TimeSpan fragmentInsideWindow = firstAwakeEndDate - startDate;
                        totalAwakeTime += fragmentInsideWindow;

                        AccumulateInterruptionsInWindow(firstSleepSession.Interruptions, startDate, firstAwakeEndDate);
                    }
                    else
                    { 
                        totalAwakeTime += firstAwakeTime;
                        AccumulateInterruptionsInWindow(firstSleepSession.Interruptions, firstAwakeStart, firstAwakeEndDate);
                    }

                    // A gap enters the average only if it ended before now.
                    if (firstAwakeEndDate < currentTime)
                    {
                        awakeTimes.Add(firstAwakeTime);
                        awakeCount++;
                    }
                }
            }

            // Gaps between consecutive in-window sessions; zero or negative gaps from overlapping
            // entries are skipped. For example, sleep from 10:00 to 11:00 followed by sleep from
            // 12:30 to 13:00 adds a gap of 1 hour 30 minutes.
            for (int i = 0; i < sleepingActivities.Count - 1; i++)
            {
                TimeSpan awakeTime = sleepingActivities[i + 1].OccurredDate - sleepingActivities[i].EndedAt;
                if (awakeTime > TimeSpan.Zero)
                {
                    totalAwakeTime += awakeTime;
                    awakeTimes.Add(awakeTime);
                    awakeCount++;
                }                
            }

            // The last end comes from the latest in-window session, or else from the session
            // before the window.
            DateTime? lastSleepingSessionEndedAt = sleepingActivities.LastOrDefault()?.EndedAt ?? firstSleepSession?.EndedAt;
            // With no running timer, the time since the last end is added to the total but not to
            // the average, because that gap is still open.
            if (inProcessSleeping?.SleepTimer == null || inProcessSleeping.Activity == null)
            {
                if (lastSleepingSessionEndedAt.HasValue && lastSleepingSessionEndedAt < currentTime)
                {
                    TimeSpan awakeTime = currentTime - lastSleepingSessionEndedAt.Value;
                    if (awakeTime > TimeSpan.Zero)
                    {
                        totalAwakeTime += awakeTime;
                    }
                }
            }
            else
            {
                // With a timer running, the gap from the last end to the timer's start is
                // complete, so it counts toward both the total and the average. This requires at
                // least one in-window session.
                var timer = inProcessSleeping.SleepTimer;
                //last ended to start of the in progress timer
                if (sleepingActivities.Count > 0 && lastSleepingSessionEndedAt.HasValue && lastSleepingSessionEndedAt < timer.StartTime)
                {
                    TimeSpan awakeTime = timer.StartTime - lastSleepingSessionEndedAt.Value;
                    if (awakeTime > TimeSpan.Zero)
                    {
                        totalAwakeTime += awakeTime;
                        awakeTimes.Add(awakeTime);
                        awakeCount++;
                    }
                }

                //in processs interruptions
                if (inProcessSleeping.Activity != null)
                {
                    // Interruptions of the running session are clipped to the span from the last
                    // end, or else the activity's start, up to the timer's start.
                    DateTime sleepStart = lastSleepingSessionEndedAt ?? inProcessSleeping.Activity.OccurredDate;
                    DateTime sleepEnd = timer.StartTime;

                    if (sleepEnd > sleepStart)
                    {
                        var inProgressInter = inProcessSleeping.Activity.Interruptions;
                        AccumulateInterruptionsInWindow(inProgressInter, sleepStart, sleepEnd);
                    }
                }
            }

            //deal with past completed sessions here.
            foreach (var session in sleepingActivities)
            {
                // Each in-window session contributes its interruptions within its own span, cut
                // off at now.
                DateTime sleepingStart = session.OccurredDate < startDate ? startDate : session.OccurredDate;

                DateTime sleepingEnd = session.EndedAt > currentTime ? currentTime : session.EndedAt;

                if (sleepingEnd > sleepingStart)
                {
                    AccumulateInterruptionsInWindow(session.Interruptions, sleepingStart, sleepingEnd);
                }
            }

            TimeSpan totalAwakeTimeAverage = TimeSpan.Zero;
            if (awakeCount > 0)
            {
                // Average of the recorded gaps in ticks; for example, gaps of 1 hour and 2 hours
                // give 1 hour 30 minutes.
                totalAwakeTimeAverage = TimeSpan.FromTicks(awakeTimes.Sum(d => d.Ticks) / awakeCount);
            }

            // Awake details appear only when at least one gap is recorded for the average. The
            // total shown then also includes the open gap and interruption time.
            if (awakeCount > 0)
            {
                sleepingGlanceItem.AwakeTotalLength = totalAwakeTime;
                sleepingGlanceItem.AwakeAvgLength = totalAwakeTimeAverage;
                sleepingGlanceItem.ShowAwakeWindowDetails = true;
            }
        }

        private SolidFoodFeedingGlanceItem GenerateSolidFoodFeedingGlanceItem(IList<SolidFoodFeeding> activities)
        {
            // Solid food cards carry only the count and the latest feeding.
            SolidFoodFeeding last = activities.OrderByDescending(a => a.OccurredDate).First();
            
            return new SolidFoodFeedingGlanceItem
            {
                ActivityName = Locale_MenuItems.DailyActivity_Solid_Food_Feeding,
                DisplayDetailsMenuItem = ValidMenuItems.SolidFoodFeeding,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate,
                Count = activities.Count
            };
        }

        private TummyTimeGlanceItem GenerateTummyTimeGlanceItem(IList<TummyTime> activities)
        {
            // A running tummy-time session is flagged on the card together with its start. The
            // length sums only finished sessions in the window.
            IActivity inProcessTummyTime = _dependencyHelper.GetInProcessActivityIfExists(ValidMenuItems.TummyTime, _currentFamilyId, _currentChildId);

            TummyTime last = activities.OrderByDescending(a => a.OccurredDate).First();
            
            return new TummyTimeGlanceItem
            {
                ActivityName = Locale_MenuItems.DailyActivity_TummyTime,
                DisplayDetailsMenuItem = ValidMenuItems.TummyTime,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate,
                Count = activities.Count,
                Length = new TimeSpan(0, 0, activities.Sum(a => a.SessionLengthInSeconds)),
                IsInProcessSessionActive = inProcessTummyTime != null,
                ActiveSessionStartedAt = inProcessTummyTime?.OccurredDate
            };
        }

        private CryingGlanceItem GenerateCryingGlanceItem(IList<Crying> activities)
        {
            // Crying cards are built with reminders marked unavailable, alongside the count,
            // summed length and any running session.
            IActivity inProcessCrying = _dependencyHelper.GetInProcessActivityIfExists(ValidMenuItems.Crying, _currentFamilyId, _currentChildId);

            Crying last = activities.OrderByDescending(a => a.OccurredDate).First();
            
            return new CryingGlanceItem
            {
                ActivityName = Locale_MenuItems.DailyActivity_Crying,
                DisplayDetailsMenuItem = ValidMenuItems.Crying,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate,
                Count = activities.Count,
                Length = new TimeSpan(0, 0, activities.Sum(a => a.SessionLengthInSeconds)),
                IsInProcessSessionActive = inProcessCrying != null,
                ActiveSessionStartedAt = inProcessCrying?.OccurredDate,
                IsEventReminderAvailable = false
            };
        }
                
        private SupplementGlanceItem GenerateSupplementGlanceItem(List<Supplement> activities)
        {
            // Usages are grouped by supplement name concatenated with dosage type, then sorted by
            // that key. Each group sums its dosage amounts and counts its usages.
            Supplement last = activities.OrderByDescending(a => a.OccurredDate).First();

            return new SupplementGlanceItem
            {
                ActivityName = Locale_MenuItems.Health_Supplement,
                DisplayDetailsMenuItem = ValidMenuItems.Supplement,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate,
                SupplementUsages = activities.SelectMany(u => u.SupplementUsages)
                                              .GroupBy(u => u.SupplementName + u.DosageType)
                                              .OrderBy(g => g.Key)
                                              .Select(g =>
                                                  new GroupedSupplementUsagePart
                                                  {
                                                      SupplementName = g.First().SupplementName,
                                                      DosageType = g.First().DosageType,
                                                      Amount = g.Sum(u => u.DosageAmount),
                                                      Count = g.Count()
                                                  }
                                              ).ToList()
            };
        }

        private AllFeedingsGlanceItem GenerateAllFeedingsGlanceItem(List<GlanceItem> feedingItems)
        {
            // The most recent feeding card decides the last feeding type, the last activity and
            // the time shown on the combined card.
            GlanceItem last = feedingItems.OrderByDescending(a => a.LastOccurredOn).First();

            var feedingType = string.Empty;

            if (last is BottleFeedingGlanceItem)
            {
                feedingType = FenraVel.Common.Helpers.EnumHelpers.ValidMenuItemsToString(ValidMenuItems.BottleFeeding);
            }
            else if (last is BreastFeedingGlanceItem)
            {
                feedingType = FenraVel.Common.Helpers.EnumHelpers.ValidMenuItemsToString(ValidMenuItems.BreastFeeding);
            }
            else if (last is SolidFoodFeedingGlanceItem)
            {
                feedingType = FenraVel.Common.Helpers.EnumHelpers.ValidMenuItemsToString(ValidMenuItems.SolidFoodFeeding);
            }

            AllFeedingsGlanceItem item = new AllFeedingsGlanceItem
            {
                ActivityName = " ",
                DisplayDetailsMenuItem = ValidMenuItems.AllFeedings,
                LastOccurredActivity = last.LastOccurredActivity,
                LastOccurredOn = last.LastOccurredOn,
                LastFeedingType = feedingType
            };

            // The end time is copied only when the latest card is breastfeeding, which has one
            // only under the end-to-start interval setting.
            if (last is BreastFeedingGlanceItem glanceItem)
            {
                item.EndedAt = glanceItem.EndedAt;
            }

            return item;
        }

       
        /// <summary>
        /// Baby-care builders produce plain cards holding only the latest activity.
        /// GenerateGlanceItems then folds them into the baby-care group.
        /// </summary>
        private GlanceItem GenerateBathTimeGlanceItem(List<BathTime> activities)
        {
            BathTime last = activities.OrderByDescending(a => a.OccurredDate).First();

            return new GlanceItem
            {
                ActivityName = Locale_MenuItems.BabyCare_BathTime,
                DisplayDetailsMenuItem = ValidMenuItems.BathTime,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate
            };
        }

        private GlanceItem GenerateMassageGlanceItem(List<Massage> activities)
        {
            Massage last = activities.OrderByDescending(a => a.OccurredDate).First();

            return new GlanceItem
            {
                ActivityName = Locale_MenuItems.BabyCare_Massage,
                DisplayDetailsMenuItem = ValidMenuItems.Massage,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate
            };
        }

        private GlanceItem GenerateNailClippingGlanceItem(List<NailClipping> activities)
        {
            NailClipping last = activities.OrderByDescending(a => a.OccurredDate).First();

            return new GlanceItem
            {
                ActivityName = Locale_MenuItems.BabyCare_NailClipping,
                DisplayDetailsMenuItem = ValidMenuItems.NailClipping,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate
            };
        }

        private GlanceItem GeneratePlaytimeGlanceItem(List<Playtime> activities)
        {
            Playtime last = activities.OrderByDescending(a => a.OccurredDate).First();

            return new GlanceItem
            {
                ActivityName = Locale_MenuItems.BabyCare_Playtime,
                DisplayDetailsMenuItem = ValidMenuItems.Playtime,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate
            };
        }

        private GlanceItem GenerateOralCareGlanceItem(List<OralCare> activities)
        {
            OralCare last = activities.OrderByDescending(a => a.OccurredDate).First();

            return new GlanceItem
            {
                ActivityName = Locale_MenuItems.BabyCare_OralCare,
                DisplayDetailsMenuItem = ValidMenuItems.OralCare,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate
            };
        }

        private GlanceItem GenerateOutdoorGlanceItem(List<Outdoor> activities)
        {
            Outdoor last = activities.OrderByDescending(a => a.OccurredDate).First();

            return new GlanceItem
            {
                ActivityName = Locale_MenuItems.BabyCare_Outdoor,
                DisplayDetailsMenuItem = ValidMenuItems.Outdoor,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate
            };
        }

        private GlanceItem GenerateReadingGlanceItem(List<Reading> activities)
        {
            Reading last = activities.OrderByDescending(a => a.OccurredDate).First();

            return new GlanceItem
            {
                ActivityName = Locale_MenuItems.BabyCare_Reading,
                DisplayDetailsMenuItem = ValidMenuItems.Reading,
                LastOccurredActivity = last,
                LastOccurredOn = last.OccurredDate
            };
        }

        private async Task ProcessIllnessGlanceItems(List<Illness> illnessList, List<DiaperChange> diapers)
        {
            // The summary is assigned even when it ends up with no temperature, medications or
            // conditions, so an illness in the window always yields a non-null HealthSummary.
            var summary = new HealthSummary();

            var illnesses = illnessList.OrderByDescending(i => i.OccurredDate).ToList();

            // The most recent illness with a temperature above zero. Null temperatures drop out
            // because the lifted comparison is false.
            var lastIllnessTemperature = illnesses.FirstOrDefault(i => i.Temperature > 0);
            if (lastIllnessTemperature != null)
            {
                // The highest temperature is found after converting each reading to the unit of
                // the latest reading. A missing temperature counts as 0.
                var maxTempIllness = illnesses.OrderByDescending(i => MathHelpers.NormalizeTemperature(i.Temperature.GetValueOrDefault(), i.IsMetric, lastIllnessTemperature.IsMetric)).First();

                summary.IllnessTemperature = new IllnessTemperatureGlanceItem
                {
                    DisplayDetailsMenuItem = ValidMenuItems.Illness,
                    IsEventReminderAvailable = false,
                    LastTemperature = lastIllnessTemperature.FormattedTemperature,
                    LastOccurredActivity = lastIllnessTemperature,
                    LastOccurredOn = lastIllnessTemperature.OccurredDate,
                    MaxTemperature = maxTempIllness.FormattedTemperature,
                    MaxTemperatureOccurredOn = maxTempIllness.OccurredDate
                };

                // The diaper shown is the most recent one that is neither dry, unknown nor an
                // open-air accident.
                var diapersNoNappyOrOpenAirAccident = diapers.Where(d => d.Type != DiaperChangeTypeEnum.Dry && d.Type != DiaperChangeTypeEnum.Unknown && d.IsOpenAirAccident == false).ToList();
                if (diapersNoNappyOrOpenAirAccident.Any())
                {
                    DiaperChange lastDiaperChange = diapersNoNappyOrOpenAirAccident.OrderByDescending(a => a.OccurredDate).First();

                    summary.IllnessTemperature.LastDiaperChangeType = lastDiaperChange.Type;
                    summary.IllnessTemperature.LastDiaperChangeOccurredOn = lastDiaperChange.OccurredDate;
                }
            }

            #region Illness Medications

            // Illness entries are flattened into (activity, usage) pairs, grouped by medication
            // and sorted by medication. OccurredCount counts usages, so one illness with two
            // usages of the same medication counts 2.
            var medicationGroups = illnessList.Where(i => i.MedicationUsages.Any()).SelectMany(i => i.MedicationUsages, (activity, medicationUsage) => new { activity, medicationUsage })
                                              .GroupBy(i => i.medicationUsage.Medication)
                                              .OrderBy(i => i.Key)
                                              .ToList();

            if (medicationGroups.Any())
            {
                var illnessConditionGlanceItems = new List<IllnessMedicationGlanceItem>();

                foreach (var group in medicationGroups)
                {
                    var last = group.OrderByDescending(i => i.activity.OccurredDate).First();
                    var glanceItem = new IllnessMedicationGlanceItem
                    {
                        DisplayDetailsMenuItem = ValidMenuItems.Illness,
                        IsEventReminderAvailable = true,
                        LastOccurredActivity = last.activity,
                        LastOccurredOn = last.activity.OccurredDate,
                        Medication = last.medicationUsage.Medication,
                        LastDose = last.medicationUsage.DosageAmountAndType,
                        OccurredCount = group.Count()
                    };

                    illnessConditionGlanceItems.Add(glanceItem);
                }

                var items = illnessConditionGlanceItems.Select(g => (GlanceItem)g).ToList();
                // Medication cards are not in the main card list, so reminders are looked up for
                // them here, through the medication filter branch of UpdateNextOccurrences.
                await UpdateNextOccurrences(items);

                summary.IllnessMedications = illnessConditionGlanceItems;
            }

            #endregion

            #region Illness Conditions

            // Conditions are paired and grouped in the same way as medications, but their cards
            // never offer reminders.
            var conditionGroups = illnessList.Where(i => i.Conditions.Any())
                                             .SelectMany(i => i.Conditions, (activity, condition) => new { activity, condition })
                                             .GroupBy(i => i.condition)
                                             .OrderBy(i => i.Key)
                                             .ToList();

            if (conditionGroups.Any())
            {
                var illnessConditionGlanceItems = new List<IllnessConditionGlanceItem>();

                foreach (var group in conditionGroups)
                {
                    var last = group.OrderByDescending(i => i.activity.OccurredDate).First();
                    var glanceItem = new IllnessConditionGlanceItem
                    {
                        DisplayDetailsMenuItem = ValidMenuItems.Illness,
                        IsEventReminderAvailable = false,
                        LastOccurredActivity = last.activity,
                        LastOccurredOn = last.activity.OccurredDate,
                        Condition = last.condition,
                        OccurredCount = group.Count()
                    };

                    illnessConditionGlanceItems.Add(glanceItem);
                }

                summary.IllnessConditions = illnessConditionGlanceItems;
            }

            #endregion

            // The summary is assigned once, at the end, so listeners never see a partly filled
            // one.
            HealthSummary = summary;
        }

        public void StopLoadingHistory()
        {
            // Disposing the subscription stops further items and the completion callback. The
            // cards stay as cleared by the last refresh, and IsDataLoaded stays false.
            _disposableObservable?.Dispose();
            IsBusy = false;
        }

        private void RaisePropertyChangedForViewState()
        {
            // These computed properties have no setters of their own, so they are raised together
            // whenever busy state, cards or the selected section change.
            RaisePropertyChanged(nameof(ViewState));
            RaisePropertyChanged(nameof(IsHealthSectionVisible));
            RaisePropertyChanged(nameof(IsDailyActivitiesSectionVisible));
            RaisePropertyChanged(nameof(HealthSummary));
        }
        #endregion Public Methods
    }
}
