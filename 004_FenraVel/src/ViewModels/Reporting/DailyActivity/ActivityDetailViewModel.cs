/*
 * Shows the history of one chosen activity type over a chosen date range. Changing the activity or
 * the range calls LoadData. LoadData disposes the earlier subscription, clears the matching part,
 * picks a store by the activity string and gathers items on a background scheduler. When loading
 * completes, the dispatcher passes the list and the current family's calculation settings to the
 * part that GetSelectedViewModelPart returns, then re-raises the no-items flag. Each string in
 * AvailableActivities is matched both in LoadData and in GetSelectedViewModelPart, so the two
 * chains must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Setting.Reporting;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.Reporting.DailyActivity.ActivityDetailParts;

namespace FenraVel.ViewModels.Reporting.DailyActivity
{
    // Inside the namespace, so the alias is found before the namespace FenraVel.Resx.
    using Resx = FenraVel.Resx.Settings.MenuItems.Locale_MenuItems;

    public class ActivityDetailViewModel :ReportingViewModel
    {
        /// <summary>
        /// Subscription of the latest load; LoadData disposes it before starting another, so an
        /// earlier selection can no longer add items.
        /// </summary>
        IDisposable _disposableObservable;
        readonly IFamilySettingsStore _familySettingsStore;

		public ActivityDetailViewModel(INavigationService navigationService, IFamilySettingsStore familySettingsStore)
            : base(navigationService)
        {
            _familySettingsStore = familySettingsStore;
            // The fields are set directly rather than through the setters, which would each call
            // LoadData; the load runs once at the end instead. The default activity is index 0 of
            // the sorted list, so it depends on the localized names.
            _selectedActivity = AvailableActivities[0];
            _selectedDateRange = DateRangeEnum.Hours72;

            RaisePropertyChanged(() => SelectedDateRange);

            RaisePropertyChanged(()=>SelectedActivity);

            // In the designer the selection is forced to Pumping before the load.
            if (IsInDesignMode)
            {
                _selectedActivity = Resx.DailyActivity_Pumping;
            }

            LoadData();
        }

        public List<DateRangeEnum> DateRange
        {
            // Built once on first read; this order, from 24 hours up to All, is the order offered
            // for selection.
            get { return _dateRange ?? (_dateRange = new List<DateRangeEnum>
                {
                    DateRangeEnum.Hours24,
                    DateRangeEnum.Hours72,
                    DateRangeEnum.Week1,
                    DateRangeEnum.Days10,
                    DateRangeEnum.Week2,
                    DateRangeEnum.Month1,
                    DateRangeEnum.Month2,
                    DateRangeEnum.Month3,
                    DateRangeEnum.All
                });
            }
        }

        public DateRangeEnum SelectedDateRange
        {
            get { return _selectedDateRange; }
            set
            {
                // Re-selecting the current range returns early and does not reload.
                if (_selectedDateRange == value)
                    return;

                _selectedDateRange = value;
                RaisePropertyChanged(() => SelectedDateRange);
                LoadData();
            }
        }

        public bool DisplayNoItemsFoundMessage
        {
            get
            {
                // Stays false while a load runs, so the message does not show before results
                // arrive; the count comes from the part for the current activity.
                return !IsBusy && GetSelectedViewModelPart().HistoryCount == 0;
            }
        }

        void RaiseDisplayNoItemsFoundMessageChanged()
        {
            RaisePropertyChanged(() => DisplayNoItemsFoundMessage);
        }

        private void LoadData()
        {
            // The start comes from the selected range. AddSeconds(-1) on today's midnight gives
            // 23:59:59 of the previous day as the end.
            var start = SelectedDateRange.GetStartDateFromSelected();
            var end = DateTime.Today.AddSeconds(-1); // Want to exclude any records from the current day since we will display those seperatly

            if (_disposableObservable != null)
                _disposableObservable.Dispose();

            // Clears the part for the current selection so its rows from the previous query do not
            // stay visible.
            ClearHistoryList();

            // IsBusy is set before the flag is raised, so the no-items message is hidden during
            // the load.
            IsBusy = true;

            RaiseDisplayNoItemsFoundMessageChanged();

            var newHistoryList = new List<IActivity>();

            IObservable<IActivity> observable = null;

            // Stores are resolved from the container on every load. Pumping uses a family store;
            // the other activities use child stores.
            var containerLocator = ViewModelLocator.ContainerLocator;

            if (SelectedActivity == Resx.DailyActivity_Bottle_Feeding)
            {
                observable = GetHistoryObservable(start, end, containerLocator.Container.Resolve<IChildActivityStore<BottleFeeding>>());
            }
            if (SelectedActivity == Resx.DailyActivity_Breast_Feeding)
            {
                observable = GetHistoryObservable(start, end, containerLocator.Container.Resolve<IChildActivityStore<BreastFeeding>>());
            }
            if (SelectedActivity == Resx.DailyActivity_Pumping)
            {
                observable = GetHistoryObservable(start, end, containerLocator.Container.Resolve<IFamilyActivityStore<Pumping>>());
            }
            if (SelectedActivity == Resx.DailyActivity_Diaper_Change)
            {
                observable = GetHistoryObservable(start, end, containerLocator.Container.Resolve<IChildActivityStore<DiaperChange>>());
            }
            if (SelectedActivity == Resx.DailyActivity_Sleeping)
            {
                observable = GetHistoryObservable(start, end, containerLocator.Container.Resolve<IChildActivityStore<Sleeping>>());
            }
            if (SelectedActivity == Resx.DailyActivity_Solid_Food_Feeding)
            {
                observable = GetHistoryObservable(start, end, containerLocator.Container.Resolve<IChildActivityStore<SolidFoodFeeding>>());
            }

            // When the selection matches none of the stores, nothing is subscribed.
            if (observable == null)
                return;

            // SubscribeOn moves the subscription onto the default scheduler, so items are gathered
            // into newHistoryList off the UI thread. Only the error and completion handlers change
            // view-model state, and both go through the dispatcher first.
            _disposableObservable =
                observable
                    .SubscribeOn(Scheduler.Default)
                    .Subscribe(Observer.Create<IActivity>(item =>
                    {
                        newHistoryList.Add(item);
                    }, ex =>
                    {
                        // On error the gathered items are dropped; only the busy state and the
                        // no-items flag are updated.
                        GlobalServices.DispatcherService.BeginInvoke(() =>
                        {
                            IsBusy = false;
                            RaiseDisplayNoItemsFoundMessageChanged();
                        });
                    }, () =>
                    {
                        GlobalServices.DispatcherService.BeginInvoke(async () =>
                        {
                            IsBusy = false;

                            // An empty result skips the settings lookup and the part update, so
                            // the part stays as cleared at the start of LoadData.
                            if(newHistoryList.Count == 0)
                            {
                                RaiseDisplayNoItemsFoundMessageChanged();
                                return;
                            }

                            await UpdateHistoryList(newHistoryList);
                            // Raised after the part has its rows, so the flag reads the new count.
                            RaiseDisplayNoItemsFoundMessageChanged();
                        });
                    }));
        }

        IObservable<IActivity> GetHistoryObservable<T>(DateTime start, DateTime end, IActivityStore<T> store) where T : IActivity
        {
            // The access level is looked up by the concrete activity type T.
            var accessLevelEnum = GlobalServices.SecurityAccessService.GetAccessLevelForActivityTypeCurrentFamilyAndUser(typeof(T));

            // An empty sequence completes at once, so the load ends normally and the no-items
            // message shows.
            if (accessLevelEnum == ActivityAccessLevelEnum.NoAccess || accessLevelEnum == ActivityAccessLevelEnum.Unknown)
                return Observable.Empty<IActivity>();

            // Each item is cast to IActivity so every store type produces the same sequence type
            // for LoadData.
            return store.LoadActivitiesByDateRange(start, end).Select(i => (IActivity)i);
        }

        async Task UpdateHistoryList(List<IActivity> newHistoryList)
        {
            // The settings are fetched at every update, so the part always works with the current
            // family's values.
            var calcSettings = await _familySettingsStore.GetCalcSettingsForCurrentFamily();

            GetSelectedViewModelPart().UpdateHistoryList(newHistoryList, calcSettings);
        }

        public void ClearHistoryList()
        {
            GetSelectedViewModelPart().ClearHistoryList();
        }

        /// <summary>
        /// Maps the selected activity string to its part; a string that matches none of the five
        /// returns null.
        /// </summary>
        IActivityDetailViewModelPart GetSelectedViewModelPart()
        {
            if (SelectedActivity == Resx.DailyActivity_Bottle_Feeding)
            {
                return BottleFeedingViewModelPart;
            }
            if (SelectedActivity == Resx.DailyActivity_Breast_Feeding)
            {
                return BreastFeedingViewModelPart;
            }
            if (SelectedActivity == Resx.DailyActivity_Diaper_Change)
            {
                return DiaperChangeViewModelPart;
            }
            if (SelectedActivity == Resx.DailyActivity_Pumping)
            {
                return PumpingViewModelPart;
            }
            if (SelectedActivity == Resx.DailyActivity_Sleeping)
            {
                return SleepingViewModelPart;
            }

            return null;
        }

        public List<string> AvailableActivities
        {
            get
            {
                // Built once. The localized names are sorted case-insensitively, so both the order
                // and the first entry vary with the locale.
                if (_availableActivities == null)
                {
                    _availableActivities = new List<string>
                    {
                        Resx.DailyActivity_Bottle_Feeding,
                        Resx.DailyActivity_Breast_Feeding,
                        Resx.DailyActivity_Pumping,
                        Resx.DailyActivity_Diaper_Change,
                        Resx.DailyActivity_Sleeping
                    };

                    _availableActivities = _availableActivities.OrderBy(i => i.ToLowerInvariant()).ToList();
                }

                return _availableActivities;
            }
        }

        public string SelectedActivity
        {
            get { return _selectedActivity; }
            set
            {
                if (_selectedActivity == value)
                    return;

                // A null value falls back to the first available activity rather than clearing the
                // selection.
                if (value == null)
                    _selectedActivity = AvailableActivities[0];
                else
                    _selectedActivity = value;

                // LoadData runs before the change notification, so the load has started by the
                // time bindings read the new selection.
                LoadData();
                RaisePropertyChanged(()=>SelectedActivity);
            }
        }

        /// <summary>
        /// Each part is created on first access with the navigation service and then kept, so
        /// switching activities reuses the same part.
        /// </summary>
        public BottleFeedingViewModelPart BottleFeedingViewModelPart
        {
            get { return _bottleFeedingViewModelPart ?? (_bottleFeedingViewModelPart = new BottleFeedingViewModelPart(_navigationService)); }
        }

        public BreastFeedingViewModelPart BreastFeedingViewModelPart
        {
            get { return _breastFeedingViewModelPart ?? (_breastFeedingViewModelPart = new BreastFeedingViewModelPart(_navigationService)); }
        }

        public DiaperChangeViewModelPart DiaperChangeViewModelPart
        {
            get { return _diaperChangeViewModelPart ?? (_diaperChangeViewModelPart = new DiaperChangeViewModelPart(_navigationService)); }
        }

        public PumpingViewModelPart PumpingViewModelPart
        {
            get { return _pumpingViewModelPart ?? (_pumpingViewModelPart = new PumpingViewModelPart(_navigationService)); }
        }

        public SleepingViewModelPart SleepingViewModelPart
        {
            get { return _sleepingViewModelPart ?? (_sleepingViewModelPart = new SleepingViewModelPart(_navigationService)); }
        }

        private List<DateRangeEnum> _dateRange;
        private DateRangeEnum _selectedDateRange;
        private List<string> _availableActivities;
        private string _selectedActivity;
        private BottleFeedingViewModelPart _bottleFeedingViewModelPart;
        private BreastFeedingViewModelPart _breastFeedingViewModelPart;
        private DiaperChangeViewModelPart _diaperChangeViewModelPart;
        private PumpingViewModelPart _pumpingViewModelPart;
        private SleepingViewModelPart _sleepingViewModelPart;
    }
}
