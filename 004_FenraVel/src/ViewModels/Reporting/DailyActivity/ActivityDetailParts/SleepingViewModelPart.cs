/*
 * Builds the sleep section of an activity report from a list of activities. UpdateHistoryList
 * groups the sessions into one row per day, newest first, summing night sleep and naps separately.
 * It then appends an overall-total row and an average-per-day row to TotalAndAverageList, both
 * computed from those day rows. ClearHistoryList drops both collections, and their getters
 * recreate them empty on the next read, so readers never get null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.ReferenceData.String;
using FenraVel.Models.Setting.Reporting;
using FenraVel.Resx.Shared.ReferenceData;
using FenraVel.Resx.Reporting;
using FenraVel.ViewModels.Base;
using FenraVel.Models.Enums.Reporting;

namespace FenraVel.ViewModels.Reporting.DailyActivity.ActivityDetailParts
{
    public class SleepingViewModelPart : ReportingViewModel, IActivityDetailViewModelPart
    {
        private RangeObservableCollection<SleepingHistoryItem> _historyItems;
        public RangeObservableCollection<SleepingHistoryItem> HistoryList
        {
            get { return _historyItems ?? (_historyItems = new RangeObservableCollection<SleepingHistoryItem>()); }
            set
            {
                // Assigning the same instance changes nothing and raises no notification.
                if (_historyItems == value) return;

                _historyItems = value;
                RaisePropertyChanged("HistoryList");
            }
        }

        private ObservableCollection<SleepingHistoryItem> _totalAndAverageList;
        public ObservableCollection<SleepingHistoryItem> TotalAndAverageList
        {
            get { return _totalAndAverageList ?? (_totalAndAverageList = new ObservableCollection<SleepingHistoryItem>()); }
            set
            {
                if (_totalAndAverageList == value) return;

                _totalAndAverageList = value;
                RaisePropertyChanged("TotalAndAverageList");
            }
        }

        /// <summary>
        /// Read from HistoryList on each access rather than stored.
        /// </summary>
        public int HistoryCount
        {
            get { return HistoryList.Count; }
        }

        public SleepingViewModelPart(Contracts.Services.Navigation.INavigationService navigationService)
            : base(navigationService)
        {
        }

        public void UpdateHistoryList(List<IActivity> newHistoryList, FamilyReportCalcSettings calcSettings)
        {
            // Every item is cast to Sleeping, so the list must hold only Sleeping activities.
            // Under EndDayTotal a session is filed under the date it ended, otherwise under the
            // date it occurred: a session from 22:00 Monday to 06:00 Tuesday counts on Tuesday in
            // the first case and Monday in the second.
            var dateHistoryItems = from item in newHistoryList
                                   group (Sleeping)item by calcSettings.CalculateOvernightSleepSessionMethod == CalculateOvernightSleepSessionMethodEnum.EndDayTotal
                                       ? (item is Sleeping ? ((Sleeping)item).EndedAt.Date : item.OccurredDate.Date)
                                       : item.OccurredDate.Date into dateGroup
                                   orderby dateGroup.Key descending
                                   select new SleepingHistoryItem
                                   {
                                       Date = dateGroup.Key.DateToStringShortWithDayOfWeek(true).ToLowerInvariant(),
                                       NightSleepSeconds = (from i in dateGroup where i.SleepType == SleepTypeEnum.NightSleep select i.SessionLengthInSeconds).Sum(),
                                       NightSleepInterruptionCount = (from i in dateGroup where i.SleepType == SleepTypeEnum.NightSleep select i.Interruptions.Count).Sum(),
                                       NightSleepInterruptionSeconds = (from i in dateGroup where i.SleepType == SleepTypeEnum.NightSleep select i.TotalInterruptionsInSeconds).Sum(),
                                       NapSeconds = (from i in dateGroup where i.SleepType == SleepTypeEnum.Nap select i.SessionLengthInSeconds).Sum(),
                                       NapCount = (from i in dateGroup where i.SleepType == SleepTypeEnum.Nap select i).Count(),
                                   };

            HistoryList.ClearWithAddRange(dateHistoryItems);

            // These rows are appended, not replaced, so ClearHistoryList must run between updates
            // or earlier totals remain. HistoryList is filled first because both rows are computed
            // from it.
            TotalAndAverageList.Add(new SleepingHistoryItem
            {
                Date = Locale_Reporting_Shared.OverallTotal_LineLabel.ToLowerInvariant(),
                NightSleepSeconds = HistoryList.Sum(i => i.NightSleepSeconds),
                NightSleepInterruptionCount = HistoryList.Sum(i => i.NightSleepInterruptionCount),
                NightSleepInterruptionSeconds = HistoryList.Sum(i => i.NightSleepInterruptionSeconds),

                NapCount = HistoryList.Sum(i => i.NapCount),
                NapSeconds = HistoryList.Sum(i => i.NapSeconds),
            });

            // Average throws on an empty sequence, so at least one activity is required. Seconds
            // are truncated by the int cast (3600 and 3601 average to 3600). Counts are rounded to
            // one decimal with Math.Round's default to-even rule, so 1, 2 and 2 give 1.7 and 1.25
            // gives 1.2.
            TotalAndAverageList.Add(new SleepingHistoryItem
            {
                Date = Locale_Reporting_Shared.AveragePerDay_LineLabel.ToLowerInvariant(),
                NightSleepSeconds = (int)HistoryList.Average(i => i.NightSleepSeconds),
                NightSleepInterruptionCount = Math.Round(HistoryList.Average(i => i.NightSleepInterruptionCount), 1),
                NightSleepInterruptionSeconds = (int)HistoryList.Average(i => i.NightSleepInterruptionSeconds),

                NapCount = Math.Round(HistoryList.Average(i => i.NapCount), 1),
                NapSeconds = (int)HistoryList.Average(i => i.NapSeconds),
            });
        }

        public void ClearHistoryList()
        {
            HistoryList = null;
            TotalAndAverageList = null;
        }

        /// <summary>
        /// One report row: a day, or the total or average line. Counts are decimal so the average
        /// row can hold a fraction, while seconds stay whole.
        /// </summary>
        public class SleepingHistoryItem
        {
            public string Date { get; set; }

            public int NightSleepSeconds { get; set; }
            public decimal NightSleepInterruptionCount { get; set; }
            public int NightSleepInterruptionSeconds { get; set; }

            public decimal NapCount { get; set; }
            public int NapSeconds { get; set; }
        }
    }
}
