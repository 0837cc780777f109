/*
 * Drives a statistics screen for one activity type over a chosen date range. Settings arrive
 * through PrepReportSettings and PrepReportData or through DefaultReportSettings. RefreshData then
 * turns the selected range into RangeStart and RangeEnd and loads report data through the report
 * data service only when the cached _reportData cannot serve the request. After a load it derives
 * daily averages and hands both to the part view model that SelectedActivity picks. Each activity
 * has its own lazily created part, and All and DailyActivitySummary share one. Changing StartDate
 * or EndDate starts a refresh by itself; other setting changes wait for a RefreshData call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Common.PCL.ViewModels.Reporting.Service;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Enums.Reporting;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.Reporting
{
    public class ActivityStatsViewModel : ReportingViewModel
    {
        /// <summary>
        /// Raised as a change notification at the end of RefreshData. No property has this name, so
        /// listeners compare against this constant to learn that a refresh has finished.
        /// </summary>
        public const string RefreshDataCompleteINPCName = "RefreshDataComplete";
        private readonly IReportDataService<ReportData> _reportDataService;
        private readonly IFamilySettingsStore _familySettingsStore;
        /// <summary>
        /// Daily averages paired with _reportData. PrepReportData or a reload in RefreshData
        /// replaces both together, and they are kept as they are when RefreshData reuses the cached
        /// data.
        /// </summary>
        private ReportDailyAverageOrMedianData _dailyData;
        /// <summary>
        /// Last loaded or supplied report data, used as a cache. RefreshData reloads only when it
        /// is null, covers a different range, or lacks entries for the selected activity.
        /// </summary>
        private ReportData _reportData;

        public ActivityStatsViewModel(INavigationService navigationService, IReportDataService<ReportData> reportDataService, IFamilySettingsStore familySettingsStore) : base(navigationService)
        {
            _reportDataService = reportDataService;
            _familySettingsStore = familySettingsStore;
            // The backing fields are set directly so that construction does not start a refresh.
            // The custom range defaults to seven days back through today, so a screen opened on a
            // Friday covers the previous Friday to this one.
            _startDate = DateTime.Today.AddDays(-7);
            _endDate = DateTime.Today;
        }

        private List<DateRangeEnum> _availableDateRanges;

        public List<DateRangeEnum> AvailableDateRanges
        {
            get
            {
                // Built once on first read and then reused; bound controls see the values in this
                // order.
                return _availableDateRanges ?? (_availableDateRanges = new List<DateRangeEnum>
                    {
                        DateRangeEnum.Week1, DateRangeEnum.Month1, DateRangeEnum.Month6, DateRangeEnum.Year1,
                        DateRangeEnum.Year2, DateRangeEnum.Year3, DateRangeEnum.Year4, DateRangeEnum.All,
                        DateRangeEnum.Custom
                    });
            }
        }

        private DateRangeEnum _selectedDateRange;

        public DateRangeEnum SelectedDateRange
        {
            get { return _selectedDateRange; }
            set
            {
                if (_selectedDateRange == value)
                {
                    return;
                }

                // Without the all-stats add-on only Week1 may be chosen. Any other choice sends an
                // upgrade message and raises a change notification while keeping the old value, so
                // a bound picker re-reads it and snaps back. Picking Month1 without the add-on
                // leaves the previous value in place.
                if (!GlobalSettings.AddOnFeatures.IsAllStatsEnabled && value != DateRangeEnum.Week1)
                {
                    Messenger.Default.Send(new DisplayUpgradeForAllStatsPageMessage());
                    RaisePropertyChanged(nameof(SelectedDateRange));
                    return;
                }

                _selectedDateRange = value;
                RaisePropertyChanged(nameof(SelectedDateRange));
            }
        }

        private DateTime _startDate;

        /// <summary>
        /// Used only when SelectedDateRange is Custom. A change calls RefreshData without awaiting
        /// it, so the setter returns before the load ends, and setting both StartDate and EndDate
        /// starts two refreshes.
        /// </summary>
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                if (value == _startDate) return;
                _startDate = value;
                RaisePropertyChanged(nameof(StartDate));
                RefreshData();
            }
        }

        private DateTime _endDate;

        /// <summary>
        /// The whole day is included, because RefreshData turns this value into the last
        /// millisecond of its date.
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                if (value == _endDate) return;
                _endDate = value;
                RaisePropertyChanged(nameof(EndDate));
                RefreshData();
            }
        }

        private List<ValidMenuItems> _availableActivities;

        public List<ValidMenuItems> AvailableActivities
        {
            get
            {
                if (_availableActivities == null)
                {
                    // Built once and sorted by the display text from
                    // EnumHelpers.ValidMenuItemsToString, so the order follows those strings
                    // rather than the enum order.
                    _availableActivities = new List<ValidMenuItems>
                    {
                        ValidMenuItems.All,
                        ValidMenuItems.DailyActivitySummary,
                        ValidMenuItems.BottleFeeding,
                        ValidMenuItems.BreastFeeding,
                        ValidMenuItems.Crying,
                        ValidMenuItems.Diaper,
                        ValidMenuItems.Pumping,
                        ValidMenuItems.Sleeping,
                        ValidMenuItems.SolidFoodFeeding,
                        ValidMenuItems.Supplement,
                        ValidMenuItems.TummyTime
                    }.OrderBy(m =>
                        EnumHelpers.ValidMenuItemsToString(m)).ToList();
                }

                return _availableActivities;
            }
        }

        private ValidMenuItems _selectedActivity;

        public ValidMenuItems SelectedActivity
        {
            get
            {
                return _selectedActivity;
            }
            set
            {
                // Changing the activity does not reload anything; RefreshData must run afterwards
                // for the newly selected part to get data.
                if (_selectedActivity == value)
                {
                    return;
                }

                _selectedActivity = value;
                RaisePropertyChanged(nameof(SelectedActivity));
            }
        }

        /// <summary>
        /// Start of date range for activity events that are queried for the report.
        /// </summary>
        private DateTime _rangeStart;

        /// <summary>
        /// Set by RefreshData from the selected range and compared with the cached data's Start to
        /// decide whether to reload.
        /// </summary>
        public DateTime RangeStart
        {
            get
            {
                return _rangeStart;
            }
            set
            {
                if (value == _rangeStart) return;
                _rangeStart = value;
                RaisePropertyChanged(nameof(RangeStart));
            }
        }

        /// <summary>
        /// End of date range for activity events that are queried for the report.
        /// </summary>
        private DateTime _rangeEnd;

        /// <summary>
        /// For preset ranges RefreshData sets this to DateTime.Now, so it moves forward on every
        /// call.
        /// </summary>
        public DateTime RangeEnd
        {
            get { return _rangeEnd; }
            set
            {
                if (value == _rangeEnd) return;
                _rangeEnd = value;
                RaisePropertyChanged(nameof(RangeEnd));
            }
        }

        #region ActivityStat_ViewModels

        private AllStatViewModelPart _allStatViewModelPart;

        /// <summary>
        /// Only the All part is given this view model itself. Each part is created on first read
        /// and kept for the life of this instance.
        /// </summary>
        public AllStatViewModelPart AllStatViewModelPart
        => _allStatViewModelPart ?? (_allStatViewModelPart = new AllStatViewModelPart(_navigationService, this));

        private BreastFeedingStatViewModelPart _breastFeedingStatViewModelPart;

        public BreastFeedingStatViewModelPart BreastFeedingStatViewModelPart
            => _breastFeedingStatViewModelPart ?? (_breastFeedingStatViewModelPart = new BreastFeedingStatViewModelPart(_navigationService));

        private CryingStatViewModelPart _cryingStatViewModelPart;

        public CryingStatViewModelPart CryingStatViewModelPart
            => _cryingStatViewModelPart ?? (_cryingStatViewModelPart = new CryingStatViewModelPart(_navigationService));

        private DiaperChangeStatViewModelPart _diaperChangeStatViewModelPart;

        public DiaperChangeStatViewModelPart DiaperChangeStatViewModelPart
            => _diaperChangeStatViewModelPart ?? (_diaperChangeStatViewModelPart = new DiaperChangeStatViewModelPart(_navigationService));

        private BottleFeedingStatViewModelPart _bottleFeedingStatViewModelPart;

        /// <summary>
        /// The bottle feeding, sleeping and pumping parts also receive the family settings store;
        /// the other parts get only navigation.
        /// </summary>
        public BottleFeedingStatViewModelPart BottleFeedingStatViewModelPart
            => _bottleFeedingStatViewModelPart ?? (_bottleFeedingStatViewModelPart = new BottleFeedingStatViewModelPart(_navigationService, _familySettingsStore));

        private SleepingStatViewModelPart _sleepingStatViewModelPart;

        public SleepingStatViewModelPart SleepingStatViewModelPart
            => _sleepingStatViewModelPart ?? (_sleepingStatViewModelPart = new SleepingStatViewModelPart(_navigationService, _familySettingsStore));

        private PumpingStatViewModelPart _pumpingStatViewModelPart;

        public PumpingStatViewModelPart PumpingStatViewModelPart
            => _pumpingStatViewModelPart ?? (_pumpingStatViewModelPart = new PumpingStatViewModelPart(_navigationService, _familySettingsStore));

        private SolidFoodFeedingStatViewModelPart _solidFoodFeedingStatViewModelPart;

        public SolidFoodFeedingStatViewModelPart SolidFoodFeedingStatViewModelPart
            => _solidFoodFeedingStatViewModelPart ?? (_solidFoodFeedingStatViewModelPart = new SolidFoodFeedingStatViewModelPart(_navigationService));

        private TummyTimeStatViewModelPart _tummyTimeStatViewModelPart;

        public TummyTimeStatViewModelPart TummyTimeStatViewModelPart
            => _tummyTimeStatViewModelPart ?? (_tummyTimeStatViewModelPart = new TummyTimeStatViewModelPart(_navigationService));

        private SupplementStatViewModelPart _supplementStatViewModelPart;

        public SupplementStatViewModelPart SupplementStatViewModelPart
            => _supplementStatViewModelPart ?? (_supplementStatViewModelPart = new SupplementStatViewModelPart(_navigationService));

        #endregion ActivityStat_ViewModels

        /// <summary>
        /// Flag for if there is any data available for the chosen settings on
        /// the Reporting Summary page.
        /// </summary>
        public bool HasReportingDataActivities => _reportData != null && _reportData.IsAnyData();

        /// <summary>
        /// This gets called by the main ViewModel. It allows it to set the
        /// child ViewModel properties before the child view is shown. This
        /// also allows the main ViewModel to not parse out the data it
        /// requires to do the querying of data just to deliver the data to the
        /// children which is pointless.
        /// </summary>
        public void PrepReportSettings(ValidMenuItems activity, DateRangeEnum dateRange)
        {
            // The backing fields are written directly, so no change notification is raised and the
            // add-on check in the SelectedDateRange setter is not applied to this range.
            _selectedActivity = activity;
            _selectedDateRange = dateRange;
        }

        /// <summary>
        /// Lets a caller hand over data it already loaded. RefreshData then skips the service when
        /// that data's Start and End match the computed range and it holds entries for the selected
        /// activity, which never applies to All or DailyActivitySummary.
        /// </summary>
        public void PrepReportData(ReportData reportData, ReportDailyAverageOrMedianData dailyData)
        {
            _reportData = reportData;
            _dailyData = dailyData;
        }

        public void DefaultReportSettings(ValidMenuItems defaultMenuItem = ValidMenuItems.All)
        {
            // These assignments go through the setters, so change notifications fire, and Week1
            // always passes the add-on check. Clearing _reportData makes the next RefreshData load
            // afresh.
            SelectedActivity = defaultMenuItem;
            SelectedDateRange = DateRangeEnum.Week1;
            _reportData = null;
        }

        public async Task RefreshData()
        {
            IsBusy = true;

            var calcSettings = await _familySettingsStore.GetCalcSettingsForCurrentFamily();

            // Preset ranges run from the start that EnumHelpers gives for the selection up to now.
            // Custom uses whole days: a StartDate at 15:30 becomes 00:00 of that date, and EndDate
            // becomes 23:59:59.999 of its date.
            if (SelectedDateRange != DateRangeEnum.Custom)
            {
                RangeStart = EnumHelpers.GetStartDateFromSelected(SelectedDateRange);
                RangeEnd = DateTime.Now;
            }
            else
            {
                RangeStart = StartDate.Date;
                RangeEnd = EndDate.Date.AddDays(1).AddMilliseconds(-1);
            }

            // The null test must come first, because || stops there and
            // IsReportDataLoadedForActivity then never reads a null _reportData. An activity with
            // no entries in the range fails that check and is reloaded on each refresh.
            if (_reportData == null || _reportData.Start != RangeStart || _reportData.End != RangeEnd || !IsReportDataLoadedForActivity())
            {
                IsBusy = true;
                var targetActivities = new List<ValidMenuItems>{SelectedActivity};
                // Pumping also loads bottle feedings, matching the Pumping case of
                // IsReportDataLoadedForActivity. All and DailyActivitySummary load all nine
                // activity types, and any other choice loads only itself.
                if (SelectedActivity == ValidMenuItems.Pumping)
                {
                    targetActivities.Add(ValidMenuItems.BottleFeeding);
                    
                }
                else if (SelectedActivity == ValidMenuItems.All || SelectedActivity == ValidMenuItems.DailyActivitySummary)
                {
                    targetActivities = new List<ValidMenuItems>
                    {
                        ValidMenuItems.BottleFeeding,
                        ValidMenuItems.BreastFeeding,
                        ValidMenuItems.Crying,
                        ValidMenuItems.Diaper,
                        ValidMenuItems.Pumping,
                        ValidMenuItems.Sleeping,
                        ValidMenuItems.SolidFoodFeeding,
                        ValidMenuItems.Supplement,
                        ValidMenuItems.TummyTime
                    };
                }
                // A newer load cancels this one; that load shows its own data.
                try { _reportData = await _reportDataService.LoadData(targetActivities, RangeStart, RangeEnd, calcSettings); }
                catch (TaskCanceledException) { return; }

                // Averages are recomputed only after a fresh load, always with the Average method;
                // on the cached path the earlier _dailyData is reused.
                var reportDataDailyAveragesService = new ReportDataDailyAveragesOrMedians();
                _dailyData =
                    reportDataDailyAveragesService.GetDailyAverageData(_reportData, 
                        CalculationMethodEnum.Average, 
                        calcSettings);
            }

            // Runs even when nothing was reloaded, so switching activity over cached data still
            // fills the newly selected part.
            await GetSelectedViewModelPart().RefreshData(_reportData, _dailyData);

            RaisePropertyChanged(RefreshDataCompleteINPCName);
            IsBusy = false;
        }

        private bool IsReportDataLoadedForActivity()
        {
            // Reports whether the cached data already holds entries for the selected activity. All
            // and DailyActivitySummary always return false, which forces a reload for them, and
            // any unlisted value throws ArgumentOutOfRangeException.
            switch (SelectedActivity)
            {
                case ValidMenuItems.BottleFeeding:
                    return _reportData.BottleFeedings.Any();
                case ValidMenuItems.BreastFeeding:
                    return _reportData.BreastFeedings.Any();
                case ValidMenuItems.Crying:
                    return _reportData.Cryings.Any();
                case ValidMenuItems.Diaper:
                    return _reportData.DiaperChanges.Any();
                case ValidMenuItems.SolidFoodFeeding:
                    return _reportData.SolidFoodFeedings.Any();
                case ValidMenuItems.Sleeping:
                    return _reportData.Sleepings.Any();
                case ValidMenuItems.Pumping:
                    return _reportData.Pumpings.Any() && _reportData.BottleFeedings.Any();
                case ValidMenuItems.TummyTime:
                    return _reportData.TummyTimes.Any();
                case ValidMenuItems.Supplement:
                    return _reportData.Supplements.Any();
                case ValidMenuItems.DailyActivitySummary:
                case ValidMenuItems.All:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private ActivityStatsParts.Base.IActivityStatViewModelPart GetSelectedViewModelPart()
        {
            // Maps the selected activity to its part, which the lazy properties create on first
            // use. All and DailyActivitySummary share the All part, and unlisted values give null.
            switch (SelectedActivity)
            {
                case ValidMenuItems.BottleFeeding:
                    return BottleFeedingStatViewModelPart;
                case ValidMenuItems.BreastFeeding:
                    return BreastFeedingStatViewModelPart;
                case ValidMenuItems.Crying:
                    return CryingStatViewModelPart;
                case ValidMenuItems.Diaper:
                    return DiaperChangeStatViewModelPart;
                case ValidMenuItems.Pumping:
                    return PumpingStatViewModelPart;
                case ValidMenuItems.Sleeping:
                    return SleepingStatViewModelPart;
                case ValidMenuItems.SolidFoodFeeding:
                    return SolidFoodFeedingStatViewModelPart;
                case ValidMenuItems.TummyTime:
                    return TummyTimeStatViewModelPart;
                case ValidMenuItems.Supplement:
                    return SupplementStatViewModelPart;
                case ValidMenuItems.DailyActivitySummary:
                case ValidMenuItems.All:
                    return AllStatViewModelPart;
                default:
                    return null;
            }
        }
    }
}
