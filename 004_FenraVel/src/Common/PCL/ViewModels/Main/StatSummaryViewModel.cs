/*
 * Drives the stats summary page. It loads report data for the chosen date range, builds one card
 * for each activity type that has records, orders the cards by the user's ranking and publishes
 * them through the dispatcher. Setting SelectedDateRange saves the choice and starts a refresh,
 * but without the all-stats add-on only Month1 is accepted and an upgrade message is sent instead.
 * ViewState is computed from IsBusy, StatItems and CurrentReportData. RefreshData raises a change
 * for ViewState both before loading and after publishing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Common.Services.Store.Settings;

using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts;
using FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts.Base;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Common.PCL.ViewModels.Reporting.Service;
using FenraVel.Common.Services;
using FenraVel.ViewModels.Base;

using FenraVel.Common.Helpers;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Reporting;


namespace FenraVel.Common.PCL.ViewModels.Main
{
    public class StatSummaryViewModel : BrimebexViewModelBase
    {
        #region Constants

        /// <summary>
        /// The application-settings key under which the chosen date range is saved and later read
        /// back.
        /// </summary>
        private const string StatsSelectedDateRangeSettingsKey = "StatsSelectedDateRange";

        #endregion

        #region Constructor

        public StatSummaryViewModel(
            INavigationService navigationService,
            IReportDataService<ReportData> reportDataService,
            IApplicationSettingsStore applicationSettingsStore,
            IFamilySettingsStore familySettingsStore) : base(navigationService)
        {
            _reportDataService = reportDataService;
            _appSettingsStore = applicationSettingsStore;
            _familySettingsStore = familySettingsStore;
        }
        #endregion

        #region Fields
        private readonly IReportDataService<ReportData> _reportDataService;
        private readonly IApplicationSettingsStore _appSettingsStore;
        private readonly IFamilySettingsStore _familySettingsStore;
        List<ValidMenuItems> _activitiesToExclude;
        #endregion

        #region Properties

        /// <summary>
        /// This name is raised as a property change once a refresh has published its cards, so
        /// listeners can react to completion. It is not backed by a property.
        /// </summary>
        public const string RefreshStatSummaryItemsCompleteInpcKey = "RefreshStatSummaryItemsComplete";

        /// <summary>
        /// Replaced by each RefreshData call. ViewState reads its Activities only once StatItems is
        /// non-empty, which happens only after a refresh has assigned this field.
        /// </summary>
        public ReportData CurrentReportData;
        public ReportDailyAverageOrMedianData DailyData;

        private List<DateRangeEnum> _availableDateRanges;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public List<DateRangeEnum> AvailableDateRanges => _availableDateRanges ?? (_availableDateRanges = new List<DateRangeEnum>
        {
            DateRangeEnum.Month1,
            DateRangeEnum.Month2,
            DateRangeEnum.Month3,
            DateRangeEnum.All
        });

        private DateRangeEnum? _selectedDateRange;

        public DateRangeEnum SelectedDateRange
        {
            get
            {
                // On first read, the range is loaded from application settings. An Unknown result
                // falls back to Month1, and the value is then cached in the field.
                if (!_selectedDateRange.HasValue)
                {
                    _selectedDateRange = _appSettingsStore.LoadSettings<DateRangeEnum>(StatsSelectedDateRangeSettingsKey);
                    if (_selectedDateRange == DateRangeEnum.Unknown)
                    {
                        _selectedDateRange = DateRangeEnum.Month1;
                    }
                }

                return _selectedDateRange.Value;
            }

            set
            {
                // If the setter runs before any read, the field is still null, so the comparison
                // fails and the new value is applied.
                if (_selectedDateRange == value) return;

                // Without the all-stats add-on, any range other than Month1 is refused.
                if (!GlobalSettings.AddOnFeatures.IsAllStatsEnabled && value != DateRangeEnum.Month1)
                {
                    Messenger.Default.Send(new DisplayUpgradeForAllStatsPageMessage());
                    // The change is raised even though the value stays the same, so bound controls
                    // read the property again and show the kept range.
                    RaisePropertyChanged(nameof(SelectedDateRange));
                    return;
                }

                _selectedDateRange = value;
                RaisePropertyChanged(nameof(SelectedDateRange));
                // RefreshData is async and is not awaited here, so the setter returns before the
                // new data has loaded.
                _appSettingsStore.SaveSettings(StatsSelectedDateRangeSettingsKey, value);
                RefreshData();
            }
        }

        private List<StatSummaryItem> _statItems;

        public List<StatSummaryItem> StatItems
        {
            // Starts as an empty list, never null, so ViewState can always read Count.
            get { return _statItems ?? (_statItems = new List<StatSummaryItem>()); }
            set
            {
                if (_statItems == value) return;
                _statItems = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The checks run in order: busy first, then no cards, then no activity before today. With
        /// no cards, the welcome state is shown only if no activity has ever been recorded;
        /// otherwise NoItemsFound is returned.
        /// </summary>
        public ViewStateEnum ViewState
        {
            get
            {
                if (IsBusy) return ViewStateEnum.IsBusy;
                if (StatItems.Count == 0)
                {
                    return GlobalSettings.AppSettings.MarketingAnalytics.ActivitiesRecordedCount == 0
                        ? ViewStateEnum.WelcomeMessage
                        : ViewStateEnum.NoItemsFound;
                }

                // If every loaded activity is dated today or later, for example the only entries
                // are from this morning, a dedicated state is returned instead of DataLoaded.
                if (!CurrentReportData.Activities.Any(a => a.OccurredDate < DateTime.Today)) return ViewStateEnum.OnlyTodayActivitiesRecordedForToday;

                return ViewStateEnum.DataLoaded;
            }
        }

        private bool _isDataLoaded;

        public bool IsDataLoaded
        {
            get { return _isDataLoaded; }
            set
            {
                if (value == _isDataLoaded) return;
                _isDataLoaded = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The steps are: read the settings, mark the view busy, load data for the non-excluded
        /// activity types, compute daily averages, build and sort the cards, then publish them on
        /// the dispatcher.
        /// </summary>
        public async Task RefreshData()
        {

            var calcSettings = await _familySettingsStore.GetCalcSettingsForCurrentFamily();
            var appSettings = GlobalSettings.AppSettings;
            var useMetric = appSettings.UserAccount.UseMetric;

            var startDate = SelectedDateRange.GetStartDateFromSelected();
            var endDate = DateTime.Now;

            // The busy flags are set and ViewState is raised before the awaited load, so the view
            // shows its busy state while data is fetched.
            IsDataLoaded = false;
            IsBusy = true;
            RaisePropertyChangedForViewState();

            _activitiesToExclude = appSettings.MainPageActivitiesToExclude;

            var menuItems = new List<ValidMenuItems>
            {
                ValidMenuItems.BottleFeeding,
                ValidMenuItems.BreastFeeding,
                ValidMenuItems.Crying,
                ValidMenuItems.Diaper,
                ValidMenuItems.Pumping,
                ValidMenuItems.Sleeping,
                ValidMenuItems.SolidFoodFeeding,
                ValidMenuItems.TummyTime
            };

            // The loop runs over a copy because removing items from the list being enumerated
            // would throw.
            foreach (var menuItem in menuItems.ToList())
            {
                if (_activitiesToExclude.Any(i => i == menuItem))
                {
                    menuItems.Remove(menuItem);
                }
            }

            // Only the remaining activity types are requested, from the range's start date up to
            // the current time.
            CurrentReportData = await _reportDataService.LoadData(menuItems, startDate, endDate, calcSettings);

            var averageService = new ReportDataDailyAveragesOrMedians();
            // Daily figures use the mean, not the median, and feed every card built below.
            DailyData = averageService.GetDailyAverageData(CurrentReportData, CalculationMethodEnum.Average,
                calcSettings);

            // A card is added only when its activity collection has at least one record, so types
            // with no records produce no card.
            var newItems = new List<StatSummaryItem>();

            // Bottle Feedings Part
            if (CurrentReportData.BottleFeedings.Any())
            {
                newItems.Add(new BottleFeedingStatSummaryItem(CurrentReportData, DailyData, useMetric));
            }

            // Breast Feedings Part
            if (CurrentReportData.BreastFeedings.Any())
            {
                newItems.Add(new BreastFeedingStatSummaryItem(CurrentReportData, DailyData));
            }

            // Cryings Part
            if (CurrentReportData.Cryings.Any())
            {
                newItems.Add(new CryingStatSummaryItem(CurrentReportData, DailyData));
            }

            // Diaper Changes Part
            if (CurrentReportData.DiaperChanges.Any())
            {
                newItems.Add(new DiaperChangeStatSummaryItem(CurrentReportData, DailyData));
            }

            // Pumping Part
            if (CurrentReportData.Pumpings.Any())
            {
                newItems.Add(new PumpingStatSummaryItem(CurrentReportData, DailyData, useMetric));
            }

            // Solid Food Feeding Part
            if (CurrentReportData.SolidFoodFeedings.Any())
            {
                newItems.Add(new SolidFoodFeedingStatSummaryItem(CurrentReportData, DailyData));
            }

            // Sleeping Part
            if (CurrentReportData.Sleepings.Any())
            {
                newItems.Add(new SleepingStatSummaryItem(CurrentReportData, DailyData));
            }
            // Tummy Time Part
            if (CurrentReportData.TummyTimes.Any())
            {
                newItems.Add(new TummyTimeStatSummaryItem(CurrentReportData, DailyData));
            }

            // Sorting
            var sortSettings = GlobalSettings.AppSettings.StatsSortingMenuItemParts;
            // Each card is ranked by its entry in the sort settings, and a card with no entry gets
            // 99. OrderBy is stable, so cards with equal ranks keep the insertion order used
            // above.
            newItems = newItems.OrderBy(g => sortSettings.FirstOrDefault(m => m.MenuItemId == g.ActivityMenuItem)?.Rank ?? 99)
                .ToList();

            // Render Items in UI
            GlobalServices.DispatcherService.BeginInvoke(() =>
            {
                // StatItems is replaced before IsBusy is cleared, so the final ViewState is
                // computed from the new cards. Completion is then signalled and ViewState is
                // raised last.
                StatItems = newItems;
                IsBusy = false;
                RaisePropertyChanged(RefreshStatSummaryItemsCompleteInpcKey);
                IsDataLoaded = true;
                RaisePropertyChangedForViewState();
            });
        }

        #endregion


        /// <summary>
        /// Raises a change for ViewState, which has no setter, so bound views compute it again.
        /// </summary>
        private void RaisePropertyChangedForViewState()
        {
            RaisePropertyChanged(nameof(ViewState));
        }
    }
}
