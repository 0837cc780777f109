/*
 * Drives a pediatrician report: the user picks a date range, the activity types to include and the
 * activities whose notes are printed, and LoadData fetches and enriches the data. Two lists of
 * selectable menu items are kept, one for activities and one for notes. The notes list is read
 * only through the activity selection. LoadData reads the family's calculation settings and loads
 * data for the ticked activities up to the end of yesterday. It then computes daily averages and
 * derives the night interruption reasons and tummy-time flags. The filter summary texts are
 * computed on each read, so views refresh them through RaisePropertyChangedForFilters.
 */
using System.Collections.ObjectModel;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Common.PCL.ViewModels.Reporting.Service;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Reporting;
using FenraVel.ViewModels.SelectableData;

namespace FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport
{
    using FenraVel.Common.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using FenraVel.Common.Services;
    using FenraVel.Common.PCL.Common.Services.Store.Settings;
    using FenraVel.Resx.Reporting;
    using FenraVel.Resx.Shared;

    public class PediatricianReportViewModel: PdfReportingViewModel
    {
        private readonly IReportDataService<PediatricianReportData> _reportDataService;
        private readonly IFamilySettingsStore _familySettingsStore;
        private List<DateRangeEnum> _dateRange;
        private DateRangeEnum _selectedDateRange;
        private List<SelectableMenuItem> _selectedMenuItems;
        private List<SelectableMenuItem> _selectedMenuItemsForNotes;
        private bool _includeNotes;


        public PediatricianReportViewModel(INavigationService navigationService, 
            IReportDataService<PediatricianReportData> reportDataService,
            IFamilySettingsStore familySettingsStore,
            List<MenuItem> menuItems):base(navigationService)
        {
            _reportDataService = reportDataService;
            _familySettingsStore = familySettingsStore;
            // Both lists start with every item ticked and hold separate wrapper objects, so
            // ticking an activity does not tick its notes entry.
            SelectedMenuItems = menuItems.Select(m => new SelectableMenuItem(m, true)).ToList();
            _selectedMenuItemsForNotes = menuItems.Select(m => new SelectableMenuItem(m, true)).ToList();
            SelectedDateRange = DateRangeEnum.Week1;
        }

        /// <summary>
        /// Created on the first read; the order here is the order offered to the user.
        /// </summary>
        public List<DateRangeEnum> DateRange => _dateRange ?? (_dateRange = new List<DateRangeEnum>
        {
            DateRangeEnum.Today,
            DateRangeEnum.Week1,
            DateRangeEnum.Month1,
            DateRangeEnum.Month3,
            DateRangeEnum.All,
        });

        public DateRangeEnum SelectedDateRange
        {
            get { return _selectedDateRange; }
            set
            {
                if (_selectedDateRange == value) return;
                _selectedDateRange = value;
                RaisePropertyChanged(()=>SelectedDateRange);
            }
        }

        public List<SelectableMenuItem> SelectedMenuItems
        {
            get { return _selectedMenuItems; }
            set
            {
                // Compares references, so assigning the same list after toggling items raises
                // nothing.
                if(value ==_selectedMenuItems)return;
                _selectedMenuItems = value;
                RaisePropertyChanged(()=>SelectedMenuItems);
            }
        }

        public List<SelectableMenuItem> SelectedMenuItemsForNotes
        {
            get
            {
                // Ids of the ticked activities; the query runs again inside each Any below.
                var selectedMenuItems = SelectedMenuItems.Where(i => i.IsSelected).Select(i => i.MenuItem.MenuItemId);
                // Rebuilt on every read, so a notes entry drops out while its activity is unticked
                // and comes back, with its own tick kept, once the activity is ticked again.
                return _selectedMenuItemsForNotes.Where(n => selectedMenuItems.Any(i => i == n.MenuItem.MenuItemId)).ToList();
            }
        }

        public string ActivitiesFilterStatus
        {
            get
            {
                // An empty list also counts as all selected, because All over no items is true.
                if (SelectedMenuItems.All(i => i.IsSelected))
                {
                    return Locale_Reporting_Shared.ActivitiesPicker_All;
                }

                if (SelectedMenuItems.All(i => !i.IsSelected))
                {
                    return Locale_Shared.NoItemSelectedNoneLabel;
                }

                return Locale_Reporting_Shared.ActivitiesPicker_Filtered;
            }
        }

        public string ActivitiesFilterStatusForNotes
        {
            get
            {
                // Only notes entries of ticked activities count; with no activity ticked the list
                // is empty and the text reads as all.
                if (SelectedMenuItemsForNotes.All(i => i.IsSelected))
                {
                    return Locale_Reporting_Shared.ActivitiesPicker_All;
                }

                if (SelectedMenuItemsForNotes.All(i => !i.IsSelected))
                {
                    return Locale_Shared.NoItemSelectedNoneLabel;
                }

                return Locale_Reporting_Shared.ActivitiesPicker_Filtered;
            }
        }

        public bool IncludeNotes
        {
            get { return _includeNotes; }
            set
            {
                if (value == _includeNotes) return;
                _includeNotes = value;
                RaisePropertyChanged(()=>IncludeNotes);
            }
        }

        /// <summary>
        /// The two status texts have no backing field, so bound views refresh them only when this
        /// is called.
        /// </summary>
        public void RaisePropertyChangedForFilters()
        {
            RaisePropertyChanged(()=>ActivitiesFilterStatus);
            RaisePropertyChanged(()=>ActivitiesFilterStatusForNotes);
        }

        public override DateTime GetEndDateFromSelected()
        {
            // One millisecond before midnight today, that is, the last moment of yesterday.
            return DateTime.Today.AddMilliseconds(-1);
        }

        #region Business Logic
        public bool DisplayNotesForMenuItem(ValidMenuItems menuItem)
        {
            // With notes switched off, no activity shows notes, whatever is ticked.
            if (!IncludeNotes)
            {
                return false;
            }

            // Null when the activity is unticked in the main list or is absent from the menu, and
            // either case gives false.
            var selectedMenuItem = SelectedMenuItemsForNotes.FirstOrDefault(i => i.MenuItem.MenuItemId == menuItem);
            return selectedMenuItem != null && selectedMenuItem.IsSelected;
        }

        public async Task<PediatricianReportData> LoadData()
        {
            // The settings are read first because both the data load and the averaging take them.
            var calcSettings = await _familySettingsStore.GetCalcSettingsForCurrentFamily();

            var start = SelectedDateRange.GetStartDateFromSelected();
            // The end is one second before midnight today, so today's entries fall outside the
            // range.
            var end = DateTime.Today.AddSeconds(-1);

            IsBusy = true;
            await Task.Delay(250); // Prevent a weird behaviour where the Indicator is staying on even after the Task Complete
            
            // Only ticked activities are requested; if none are ticked, the list is empty.
            var menuItems =
                SelectedMenuItems.Where(m => m.IsSelected)
                    .Select(s => s.MenuItem.MenuItemId)
                    .ToList();

            var result = await _reportDataService.LoadData(menuItems, start, end, calcSettings);

            // With no data, the user is told, busy is cleared and null is returned, so callers
            // check for null before building the PDF.
            if (!result.IsAnyData())
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    Locale_PediatricianReport.Notification_NoActivities_Caption,
                    Locale_PediatricianReport.Notification_NoActivities_Message,
                    new[] {Locale_Shared.OkButtonLabel});

                IsBusy = false;
                return null;
            }

            // Daily figures here are always computed with the average method.
            result.DailyAverageOrMedianData = new ReportDataDailyAveragesOrMedians().GetDailyAverageData(result, CalculationMethodEnum.Average, calcSettings);
            CalculateSummaryData(result);

            return result;
        }

        private void CalculateSummaryData(PediatricianReportData reportData)
        {
            CalculateSleepingSummary(reportData);
            CalculateTummyTimeSummary(reportData);
        }

        private void CalculateSleepingSummary(PediatricianReportData reportData)
        {
            ReadOnlyCollection<Sleeping> sleeps = reportData.Sleepings;

            if (sleeps.Count == 0)
            {
                return;
            }

            // Only night sleeps count; interruptions of other sleep types are ignored.
            var nightSleeps = sleeps.Where(s => s.SleepType == SleepTypeEnum.NightSleep).ToList();
            if (nightSleeps.Any())
            {
                // Takes the reasons from every interruption of every night sleep and removes
                // duplicates; with no night sleeps the property keeps its prior value.
                reportData.SleepingNightInterruptionReasons =
                    nightSleeps.SelectMany(s => s.Interruptions.SelectMany(i => i.Reasons)).Distinct().ToList();
            }
        }

        private void CalculateTummyTimeSummary(PediatricianReportData reportData)
        {
            var tummyTimes = reportData.TummyTimes;
            // With no tummy-time sessions, all three flags keep their prior values.
            if (tummyTimes.Count == 0)
            {
                return;
            }

            // Each flag is true if at least one session in the range shows that skill.
            reportData.TummyTimeDidPushUp = tummyTimes.Any(s => s.PushedUpOnForearm);
            reportData.TummyTimeDidRolledLeft = tummyTimes.Any(s => s.RolledLeft);
            reportData.TummyTimeDidRolledRight = tummyTimes.Any(s => s.RolledRight);
        }

        #endregion
    }

    public class SolidFoodSummaryItem
    {
        public decimal CountDA { get; set; }
        public string Contents { get; set; }
    }
}
