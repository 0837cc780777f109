/*
 * Builds a per-day count of recorded activities (bottle and breast feeding, pumping, diaper
 * changes, sleeping, solid food) over a chosen date range, plus an overall-total row and an
 * average-per-day row. Six include flags, read from app settings at construction, decide which
 * activity stores LoadData merges into one observable. Items are collected on a background
 * scheduler, then grouped by date on the dispatcher into SummaryList and TotalAndAverageList. A
 * version counter lets callbacks from a superseded load drop out. Changing SelectedDateRange
 * reloads, while changing a flag does not; callers save flags with SaveSettings and refresh the
 * filter label with RaisePropertyChangedForActivitiesFilterStatus.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.Services;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Setting.Reporting;
using FenraVel.Resx.Reporting;
using FenraVel.ViewModels.Base;
using FenraVel.Models.DailyActivity;

namespace FenraVel.ViewModels.Reporting.DailyActivity
{
    public class ActivitySummaryViewModel : ReportingViewModel
    {
        #region Variables

        /// <summary>
        /// Subscription of the load in progress, disposed at the start of each LoadData so an older
        /// load stops receiving items.
        /// </summary>
        private IDisposable _disposableObservable;
        /// <summary>
        /// Bumped by each LoadData; every dispatcher callback captures the value current at its
        /// start and returns early if a newer load has begun since.
        /// </summary>
        private int _loadVersion;
        /// <summary>
        /// Read only when a load completes, to fetch the family's calculation settings that decide
        /// how sleep sessions are dated.
        /// </summary>
        readonly IFamilySettingsStore _familySettingsStore;
        /// <summary>
        /// Per-day rows, newest date first.
        /// </summary>
        private RangeObservableCollection<HistoryItem> _summaryList;
        /// <summary>
        /// Gets two rows after a successful load: the overall total, then the average per day.
        /// </summary>
        private ObservableCollection<HistoryItem> _totalAndAverageList;
        private List<DateRangeEnum> _dateRange;
        private DateRangeEnum _selectedDateRange;
        private bool _includeBottleFeedingCount;
        private bool _includeBreastFeedingCount;
        private bool _includePumpingCount;
        private bool _includeDiaperChangeCount;
        private bool _includeSleepingCount;
        private bool _includeSolidFoodCount;

        #endregion

        /// <summary>
        /// Flags are loaded before the date range is set, so any load triggered by the
        /// SelectedDateRange setter already sees the saved flags.
        /// </summary>
        public ActivitySummaryViewModel(INavigationService navigationService, IFamilySettingsStore familySettingsStore)
            : base(navigationService)
        {
            _familySettingsStore = familySettingsStore;
            LoadSettings();
            // The setter calls LoadData only when Week1 differs from the current backing value.
            SelectedDateRange = DateRangeEnum.Week1;
        }

        #region Properties

        public RangeObservableCollection<HistoryItem> SummaryList
        {
            set
            {
                if (_summaryList == value)
                    return;
                _summaryList = value;
                RaisePropertyChanged(() => SummaryList);
            }
            // A null field is replaced by a fresh empty collection on read, so after LoadData
            // assigns null the bound view gets a new empty list rather than the old rows.
            get { return _summaryList ?? (_summaryList = new RangeObservableCollection<HistoryItem>()); }
        }

        public ObservableCollection<HistoryItem> TotalAndAverageList
        {
            set
            {
                if (_totalAndAverageList == value)
                    return;
                _totalAndAverageList = value;
                RaisePropertyChanged(() => TotalAndAverageList);
            }
            // Same lazy recreation as SummaryList, which LoadData relies on when it assigns null.
            get { return _totalAndAverageList ?? (_totalAndAverageList = new ObservableCollection<HistoryItem>()); }
        }

        /// <summary>
        /// Fixed set of choices offered for the range, built once on first access.
        /// </summary>
        public List<DateRangeEnum> DateRange =>
            _dateRange ??
            (_dateRange = new List<DateRangeEnum>
            {
                DateRangeEnum.Hours48,
                DateRangeEnum.Week1,
                DateRangeEnum.Week2,
                DateRangeEnum.Week3,
                DateRangeEnum.Month1,
                DateRangeEnum.Month2,
                DateRangeEnum.Month3,
                DateRangeEnum.Year1,
                DateRangeEnum.All
            });

        public DateRangeEnum SelectedDateRange
        {
            set
            {
                if (_selectedDateRange == value)
                    return;
                _selectedDateRange = value;
                RaisePropertyChanged(() => SelectedDateRange);
                // Every real change of range starts a new load.
                LoadData();
            }
            get { return _selectedDateRange; }
        }

        /// <summary>
        /// Reads "all" only when all six flags are true; any other mix, including none selected,
        /// gives the filtered label. The flag setters do not raise a change for this property, so
        /// it updates only through RaisePropertyChangedForActivitiesFilterStatus.
        /// </summary>
        public string ActivitiesFilterStatus =>
                        (IncludeBottleFeedingCount &&
                         IncludeBreastFeedingCount &&
                         IncludePumpingCount &&
                         IncludeDiaperChangeCount &&
                         IncludeSleepingCount &&
                         IncludeSolidFoodCount)
                            ? Locale_Reporting_Shared.ActivitiesPicker_All
                            : Locale_Reporting_Shared.ActivitiesPicker_Filtered;

        /// <summary>
        /// Each flag setter stores and notifies only; it does not reload data or refresh
        /// ActivitiesFilterStatus.
        /// </summary>
        public bool IncludeBottleFeedingCount
        {
            set
            {
                if (_includeBottleFeedingCount == value)
                    return;
                _includeBottleFeedingCount = value;
                RaisePropertyChanged(() => IncludeBottleFeedingCount);
            }
            get { return _includeBottleFeedingCount; }
        }

        public bool IncludeBreastFeedingCount
        {
            set
            {
                if (_includeBreastFeedingCount == value)
                    return;
                _includeBreastFeedingCount = value;
                RaisePropertyChanged(() => IncludeBreastFeedingCount);
            }
            get { return _includeBreastFeedingCount; }
        }

        public bool IncludePumpingCount
        {
            set
            {
                if (_includePumpingCount == value)
                    return;
                _includePumpingCount = value;
                RaisePropertyChanged(() => IncludePumpingCount);
            }
            get { return _includePumpingCount; }
        }

        public bool IncludeDiaperChangeCount
        {
            set
            {
                if (_includeDiaperChangeCount == value)
                    return;
                _includeDiaperChangeCount = value;
                RaisePropertyChanged(() => IncludeDiaperChangeCount);
            }
            get { return _includeDiaperChangeCount; }
        }

        public bool IncludeSleepingCount
        {
            set
            {
                if (_includeSleepingCount == value)
                    return;
                _includeSleepingCount = value;
                RaisePropertyChanged(() => IncludeSleepingCount);
            }
            get { return _includeSleepingCount; }
        }

        public bool IncludeSolidFoodCount
        {
            set
            {
                if (_includeSolidFoodCount == value)
                    return;
                _includeSolidFoodCount = value;
                RaisePropertyChanged(() => IncludeSolidFoodCount);
            }
            get { return _includeSolidFoodCount; }
        }

        /// <summary>
        /// Computed from IsBusy and SummaryList, so bindings see a new value only when
        /// RaiseDisplayNoItemsFoundMessageChanged is called.
        /// </summary>
        public bool DisplayNoItemsFoundMessage =>
            !IsBusy && SummaryList.Count == 0;

        private void RaiseDisplayNoItemsFoundMessageChanged()
        {
            RaisePropertyChanged(() => DisplayNoItemsFoundMessage);
        }

        #endregion

        #region EventHandling

        /// <summary>
        /// Starts an asynchronous reload: resets the lists, merges one observable per included and
        /// accessible activity type, gathers the items, and builds the rows on the dispatcher when
        /// the merged stream completes.
        /// </summary>
        public void LoadData()
        {
            var startDate = GetStartDateFromSelected();
            // The range ends one second before today's midnight, so today is excluded. With
            // Hours48 the start is relative to now, so at 10:00 the window runs from 10:00 two
            // days ago to 23:59:59 yesterday, about 38 hours.
            var endDate = DateTime.Today.AddSeconds(-1);

            // Assigning null to both lists makes their getters hand out fresh empty collections.
            SummaryList = null;
            TotalAndAverageList = null;
            // With IsBusy true the no-items message is hidden while loading.
            IsBusy = true;

            // Local to this load, so a superseded load's items never reach the new rows.
            var newHistoryList = new List<IActivity>();
            RaiseDisplayNoItemsFoundMessageChanged();

            // Dispose before bumping the version so the old stream stops feeding its list and its
            // pending callbacks see a stale version.
            _disposableObservable?.Dispose();
            var loadVersion = ++_loadVersion;

            // With no flags set the merged stream is empty and completes with no items, which ends
            // in the no-items state.
            var unifiedObservable = Observable.Empty<IActivity>();
            var activityStoreLocator = ViewModelLocator.ContainerLocator;

            if (IncludeBottleFeedingCount)
            {
                unifiedObservable = unifiedObservable.Merge(GetHistoryObservable(startDate, endDate, activityStoreLocator.Container.Resolve<IChildActivityStore<BottleFeeding>>()));
            }

            if (IncludeBreastFeedingCount)
            {
                unifiedObservable = unifiedObservable.Merge(GetHistoryObservable(startDate, endDate, activityStoreLocator.Container.Resolve<IChildActivityStore<BreastFeeding>>()));
            }

            if (IncludePumpingCount)
            {
                unifiedObservable = unifiedObservable.Merge(GetHistoryObservable(startDate, endDate, activityStoreLocator.Container.Resolve<IFamilyActivityStore<Pumping>>()));
            }

            if (IncludeDiaperChangeCount)
            {
                unifiedObservable = unifiedObservable.Merge(GetHistoryObservable(startDate, endDate, activityStoreLocator.Container.Resolve<IChildActivityStore<DiaperChange>>()));
            }

            if (IncludeSleepingCount)
            {
                unifiedObservable = unifiedObservable.Merge(GetHistoryObservable(startDate, endDate, activityStoreLocator.Container.Resolve<IChildActivityStore<Sleeping>>()));
            }

            if (IncludeSolidFoodCount)
            {
                unifiedObservable = unifiedObservable.Merge(GetHistoryObservable(startDate, endDate, activityStoreLocator.Container.Resolve<IChildActivityStore<SolidFoodFeeding>>()));
            }

            // SubscribeOn moves subscription work off the calling thread; Merge delivers
            // notifications one at a time, so items are appended to the plain list in sequence.
            _disposableObservable = unifiedObservable.SubscribeOn(Scheduler.Default)
            .Subscribe(Observer.Create<IActivity>(item =>
            {
                // Null items are skipped and do not count toward any day.
                if (item != null)
                {
                    newHistoryList.Add(item);
                }
            }, ex =>
            {
                // On error the collected items are discarded: the lists stay empty and only busy
                // and no-items state are updated.
                GlobalServices.DispatcherService.BeginInvoke(() =>
                {
                    if (loadVersion != _loadVersion)
                        return;
                    IsBusy = false;
                    RaiseDisplayNoItemsFoundMessageChanged();
                });
            }, () =>
            {
                //On Delete Item From Current Selected Date Range,
                //stream will not have data thus resulting in clearing the listing on screen,
                //since it had elements before.
                GlobalServices.DispatcherService.BeginInvoke(async () =>
                {
                    // Completion of a load that has been superseded builds nothing.
                    if (loadVersion != _loadVersion)
                        return;
                    IsBusy = false;
                    // An empty result leaves both lists empty and shows the no-items message.
                    if (newHistoryList.Count == 0)
                    {
                        RaiseDisplayNoItemsFoundMessageChanged();
                        return;
                    }

                    var calcSettings = await _familySettingsStore.GetCalcSettingsForCurrentFamily();
                    // Checked again because another load can start while the settings are awaited.
                    if (loadVersion != _loadVersion)
                        return;
                    // Under EndDayTotal a Sleeping item is dated by EndedAt, so a session from
                    // 22:00 Monday to 06:00 Tuesday counts on Tuesday; otherwise every item uses
                    // the date of OccurredDate. Days with no items get no row, and rows run newest
                    // first.
                    var historyItem = newHistoryList.GroupBy(item => (calcSettings.CalculateOvernightSleepSessionMethod == CalculateOvernightSleepSessionMethodEnum.EndDayTotal && item is Sleeping sleeping) ? sleeping.EndedAt.Date : item.OccurredDate.Date)
                                .OrderByDescending(dateGroup => dateGroup.Key)
                                .Select(dateGroup => new HistoryItem
                                {
                                    Date = DateHelpers.DateToStringShortWithDayOfWeek(dateGroup.Key, true)
                                            .ToLowerInvariant(),
                                    BottleFeedingCount = dateGroup.Count((i => i is BottleFeeding)),
                                    BreastFeedingCount = dateGroup.Count((i => i is BreastFeeding)),
                                    DiaperChangeCount = dateGroup.Count((i => i is DiaperChange)),
                                    PumpingCount = dateGroup.Count((i => i is Pumping)),
                                    SleepingCount = dateGroup.Count((i => i is Sleeping)),
                                    SolidFoodCount = dateGroup.Count((i => i is SolidFoodFeeding)),
                                    IncludeBottleFeeding = IncludeBottleFeedingCount,
                                    IncludeBreastFeeding = IncludeBreastFeedingCount,
                                    IncludePumping = IncludePumpingCount,
                                    IncludeDiaperChange = IncludeDiaperChangeCount,
                                    IncludeSleeping = IncludeSleepingCount,
                                    IncludeSolidFood = IncludeSolidFoodCount
                                });
                    // The deferred query is enumerated here, replacing the collection contents in
                    // one call.
                    SummaryList.ClearWithAddRange(historyItem);

                    // Totals are sums of the per-day rows, so they equal the item counts per type
                    // for the whole range.
                    TotalAndAverageList.Add(new HistoryItem()
                    {
                        Date = Locale_Reporting_Shared.OverallTotal_LineLabel.ToLowerInvariant(),
                        BottleFeedingCount = SummaryList.Sum(i => i.BottleFeedingCount),
                        BreastFeedingCount = SummaryList.Sum(i => i.BreastFeedingCount),
                        PumpingCount = SummaryList.Sum(i => i.PumpingCount),
                        DiaperChangeCount = SummaryList.Sum(i => i.DiaperChangeCount),
                        SleepingCount = SummaryList.Sum(i => i.SleepingCount),
                        SolidFoodCount = SummaryList.Sum(i => i.SolidFoodCount),
                        IncludeBottleFeeding = IncludeBottleFeedingCount,
                        IncludeBreastFeeding = IncludeBreastFeedingCount,
                        IncludePumping = IncludePumpingCount,
                        IncludeDiaperChange = IncludeDiaperChangeCount,
                        IncludeSleeping = IncludeSleepingCount,
                        IncludeSolidFood = IncludeSolidFoodCount
                    });
                    // Averages are over days that have rows, not calendar days in the range: three
                    // days with 2, 3 and 4 bottle feedings give 3.0 even in a seven-day range.
                    // SummaryList is non-empty here because the empty case returned earlier, so
                    // Average has input. Math.Round to one decimal uses its default
                    // midpoint-to-even mode.
                    TotalAndAverageList.Add(new HistoryItem()
                    {
                        Date = Locale_Reporting_Shared.AveragePerDay_LineLabel.ToLowerInvariant(),
                        BottleFeedingCount = Math.Round(SummaryList.Average(i => i.BottleFeedingCount), 1),
                        BreastFeedingCount = Math.Round(SummaryList.Average(i => i.BreastFeedingCount), 1),
                        PumpingCount = Math.Round(SummaryList.Average(i => i.PumpingCount), 1),
                        DiaperChangeCount = Math.Round(SummaryList.Average(i => i.DiaperChangeCount), 1),
                        SleepingCount = Math.Round(SummaryList.Average(i => i.SleepingCount), 1),
                        SolidFoodCount = Math.Round(SummaryList.Average(i => i.SolidFoodCount), 1),
                        IncludeBottleFeeding = IncludeBottleFeedingCount,
                        IncludeBreastFeeding = IncludeBreastFeedingCount,
                        IncludePumping = IncludePumpingCount,
                        IncludeDiaperChange = IncludeDiaperChangeCount,
                        IncludeSleeping = IncludeSleepingCount,
                        IncludeSolidFood = IncludeSolidFoodCount
                    });
                });
            }));
        }

        /// <summary>
        /// Week, month and year ranges start at local midnight, while Hours48 and the fallback keep
        /// the current time of day; All reaches back 20 years.
        /// </summary>
        private DateTime GetStartDateFromSelected()
        {
            var todaysDate = DateTime.Now.Date;

            switch (SelectedDateRange)
            {
                case DateRangeEnum.Hours48:
                    return DateTime.Now.AddHours(-48);

                case DateRangeEnum.Week1:
                    return todaysDate.AddDays(-7);

                case DateRangeEnum.Week2:
                    return todaysDate.AddDays(-14);

                case DateRangeEnum.Week3:
                    return todaysDate.AddDays(-21);

                case DateRangeEnum.Month1:
                    return todaysDate.AddMonths(-1);

                case DateRangeEnum.Month2:
                    return todaysDate.AddMonths(-2);

                case DateRangeEnum.Month3:
                    return todaysDate.AddMonths(-3);

                case DateRangeEnum.Year1:
                    return todaysDate.AddYears(-1);

                case DateRangeEnum.All:
                    return todaysDate.AddYears(-20);
            }

            // Values not handled by the switch fall back to the 48-hour start.
            return DateTime.Now.AddHours(-48);
        }

        /// <summary>
        /// Gives an empty stream for activity types the current user and family cannot access, so
        /// those types show zero counts instead of failing the merged load.
        /// </summary>
        private IObservable<IActivity> GetHistoryObservable<T>(DateTime start, DateTime end, IActivityStore<T> store) where T : IActivity
        {
            var activityAccessLevel = GlobalServices.SecurityAccessService.GetAccessLevelForActivityTypeCurrentFamilyAndUser(typeof(T));
            if (activityAccessLevel == ActivityAccessLevelEnum.Unknown || activityAccessLevel == ActivityAccessLevelEnum.NoAccess)
            {
                return Observable.Empty<IActivity>();
            }

            // Each item is cast to IActivity so streams of different activity types can be merged.
            return store.LoadActivitiesByDateRange(start, end).Select(i => (IActivity)i);
        }

        /// <summary>
        /// Copies the six saved flags into the properties; this raises property changes but starts
        /// no load.
        /// </summary>
        private void LoadSettings()
        {
            ActivitySummarySettings activitySummarySettings = GlobalSettings.AppSettings.ActivitySummarySettings;
            this.IncludeBottleFeedingCount = activitySummarySettings.IncludeBottleFeeding;
            this.IncludeBreastFeedingCount = activitySummarySettings.IncludeBreastFeeding;
            this.IncludePumpingCount = activitySummarySettings.IncludePumping;
            this.IncludeDiaperChangeCount = activitySummarySettings.IncludeDiaperChange;
            this.IncludeSleepingCount = activitySummarySettings.IncludeSleeping;
            this.IncludeSolidFoodCount = activitySummarySettings.IncludeSolidFood;
        }

        /// <summary>
        /// Stores a new settings object built from the current flags; it neither reloads data nor
        /// refreshes the filter label.
        /// </summary>
        public void SaveSettings()
        {
            var setting = new ActivitySummarySettings
            {
                IncludeBottleFeeding = IncludeBottleFeedingCount,
                IncludeBreastFeeding = IncludeBreastFeedingCount,
                IncludePumping = IncludePumpingCount,
                IncludeDiaperChange = IncludeDiaperChangeCount,
                IncludeSleeping = IncludeSleepingCount,
                IncludeSolidFood = IncludeSolidFoodCount
            };
            GlobalSettings.AppSettings.ActivitySummarySettings = setting;
        }

        /// <summary>
        /// Needed after flag changes, since the flag setters never raise a change for
        /// ActivitiesFilterStatus.
        /// </summary>
        public void RaisePropertyChangedForActivitiesFilterStatus()
        {
            this.RaisePropertyChanged(() => ActivitiesFilterStatus);
        }

        #endregion
    }
}
