/*
 * Builds the breast-feeding section of a daily activity report, mirroring the bottle-feeding part
 * but with session durations instead of amounts. UpdateHistoryList turns a flat activity list into
 * one row per calendar day, newest first, summing left, right and combined session seconds. It
 * then appends total and per-day-average rows computed from those day rows. ClearHistoryList nulls
 * both lists, and the lazy getters recreate empty ones on the next read, raising change
 * notifications for bound views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.ViewModels.Base;
using FenraVel.Models.DailyActivity;
using System.Collections.ObjectModel;
using FenraVel.Models.Setting.Reporting;
using FenraVel.Resx.Reporting;

namespace FenraVel.ViewModels.Reporting.DailyActivity.ActivityDetailParts
{
    public class BreastFeedingViewModelPart : ReportingViewModel, IActivityDetailViewModelPart
    {
        private RangeObservableCollection<BreastFeedingHistoryItem> _historyItems;
        private ObservableCollection<BreastFeedingHistoryItem> _totalAndAverageList;

        public BreastFeedingViewModelPart(INavigationService navigationService) 
            : base(navigationService)
        {
        }

        #region Properties
        public RangeObservableCollection<BreastFeedingHistoryItem> HistoryList  
        { 
            // Lazily creating the collection keeps HistoryList non-null for ClearWithAddRange and
            // for bindings.
            get { return _historyItems ?? (_historyItems = new RangeObservableCollection<BreastFeedingHistoryItem>()); }
            set
            {
                if (_historyItems == value)
                    return;
                _historyItems = value;
                RaisePropertyChanged(() => HistoryList); 
            }
        }

        public ObservableCollection<BreastFeedingHistoryItem> TotalAndAverageList  
        { 
            get { return _totalAndAverageList ?? (_totalAndAverageList = new ObservableCollection<BreastFeedingHistoryItem>()); }
            set
            {
                if (_totalAndAverageList == value)
                    return;
                _totalAndAverageList = value;
                RaisePropertyChanged(() => TotalAndAverageList); 
            }
        }

        public int HistoryCount { get { return HistoryList.Count; } }
        #endregion // Properties

        #region Public Methods
        public void UpdateHistoryList(List<IActivity> newHistoryList, FamilyReportCalcSettings calcSettings)
        {

            // Every item is cast to BreastFeeding while grouping, so any other activity type in
            // the list throws InvalidCastException.
            IEnumerable<BreastFeedingHistoryItem> cleanHistoryList = (from item in newHistoryList
                group (BreastFeeding)item by item.OccurredDate.Date 
                into dateGroup
                orderby dateGroup.Key descending
                select new BreastFeedingHistoryItem
                {
                    Date = dateGroup.Key.DateToStringShortWithDayOfWeek(true).ToLowerInvariant(),
                    TotalCount = dateGroup.Count(),
                    LeftBreastTotalSeconds = dateGroup.Sum(i => i.LeftBreastSessionLengthInSeconds),
                    RightBreastTotalSeconds = dateGroup.Sum(i => i.RightBreastSessionLengthInSeconds),
                    OverallTotalSeconds = dateGroup.Sum(i => i.LeftBreastSessionLengthInSeconds + i.RightBreastSessionLengthInSeconds),
                });

            // The summary rows are derived from the refreshed day rows, so this replacement must
            // come before them.
            HistoryList.ClearWithAddRange(cleanHistoryList);
            TotalAndAverageList.Add(new BreastFeedingHistoryItem
                {
                    Date = Locale_Reporting_Shared.OverallTotal_LineLabel.ToLowerInvariant(),
                    TotalCount = HistoryList.Sum(i => i.TotalCount),
                    LeftBreastTotalSeconds = HistoryList.Sum(i => i.LeftBreastTotalSeconds),
                    RightBreastTotalSeconds = HistoryList.Sum(i => i.RightBreastTotalSeconds),
                    OverallTotalSeconds = HistoryList.Sum(i => i.OverallTotalSeconds),
                });
            // Needs at least one day row, since LINQ Average throws InvalidOperationException on
            // an empty sequence.
            TotalAndAverageList.Add(new BreastFeedingHistoryItem
                {
                    Date = Locale_Reporting_Shared.AveragePerDay_LineLabel.ToLowerInvariant(),
                    TotalCount = Math.Round(HistoryList.Average(i => i.TotalCount), 1),
                    LeftBreastTotalSeconds = (int)HistoryList.Average(i => i.LeftBreastTotalSeconds),
                    RightBreastTotalSeconds = (int)HistoryList.Average(i => i.RightBreastTotalSeconds),
                    OverallTotalSeconds = (int)HistoryList.Average(i => i.OverallTotalSeconds),
                });
        }

        public void ClearHistoryList()
        {
            // Setting null raises PropertyChanged, and the next read of either property returns a
            // new empty collection.
            HistoryList = null;
            TotalAndAverageList = null;
        }
        #endregion // Public Methods

        #region Sub Classes
        public class BreastFeedingHistoryItem
        {
            public string Date { get; set; }
            /// <summary>
            /// A double, so the average row can hold values like 2.5 feedings per day.
            /// </summary>
            public double TotalCount { get; set; }
            public int LeftBreastTotalSeconds { get; set; }
            public int RightBreastTotalSeconds { get; set; }
            public int OverallTotalSeconds { get; set; }
        }
        #endregion // Sub Classes
    }
}
