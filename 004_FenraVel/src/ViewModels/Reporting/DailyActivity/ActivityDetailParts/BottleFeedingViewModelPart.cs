/*
 * Builds the bottle-feeding section of a daily activity report. UpdateHistoryList groups feedings
 * by calendar day into one row per day, newest first. It then appends an overall-total row and a
 * per-day-average row to a separate list, and it computes both from those day rows. Every amount
 * is first brought into the user's unit system by NormalizeAmount, so a day that mixes metric and
 * imperial entries still adds up. ClearHistoryList drops both lists, and the lazy getters hand out
 * fresh empty collections on the next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.ViewModels.Base;
using FenraVel.Models.DailyActivity;
using System.Collections.ObjectModel;
using FenraVel.Models.Setting.Reporting;
using FenraVel.Resx.Reporting;

namespace FenraVel.ViewModels.Reporting.DailyActivity.ActivityDetailParts
{
    public class BottleFeedingViewModelPart : ReportingViewModel, IActivityDetailViewModelPart
    {
        private RangeObservableCollection<BottleFeedingHistoryItem> _historyItems;
        private ObservableCollection<BottleFeedingHistoryItem> _totalAndAverageList;

        public BottleFeedingViewModelPart(INavigationService navigationService) 
            : base(navigationService)
        {
        }

        #region Properties
        public RangeObservableCollection<BottleFeedingHistoryItem> HistoryList  
        { 
            // Created on first read, so bindings and UpdateHistoryList never see null, even after
            // ClearHistoryList.
            get { return _historyItems ?? (_historyItems = new RangeObservableCollection<BottleFeedingHistoryItem>()); }
            set
            {
                // The reference check skips a redundant change notification when the same instance
                // is assigned again.
                if (_historyItems == value)
                    return;
                _historyItems = value;
                RaisePropertyChanged(() => HistoryList); 
            }
        }

        public ObservableCollection<BottleFeedingHistoryItem> TotalAndAverageList  
        { 
            get { return _totalAndAverageList ?? (_totalAndAverageList = new ObservableCollection<BottleFeedingHistoryItem>()); }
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
            // Grouping on OccurredDate.Date puts all activities of one calendar day together
            // whatever their time. Example: amounts 4 and 2 on one day and 5 on the next day give
            // the row (next day: count 1, amount 5) and then the row (first day: count 2, amount
            // 6).
            IEnumerable<BottleFeedingHistoryItem> cleanHistoryList = (from item in newHistoryList
                group item by item.OccurredDate.Date 
                into dateGroup
                orderby dateGroup.Key descending
                select new BottleFeedingHistoryItem
                {
                    Date = dateGroup.Key.DateToStringShortWithDayOfWeek(true).ToLowerInvariant(),
                    TotalCount = dateGroup.Count(),
                    TotalAmount = dateGroup.Sum(i => ((BottleFeeding)i).ContentItems.Sum(c => NormalizeAmount(c.Amount, c.IsMetric))),
                });

            // The day rows are replaced first because both summary rows below are computed from
            // HistoryList, not from the raw activities.
            HistoryList.ClearWithAddRange(cleanHistoryList);
            TotalAndAverageList.Add(new BottleFeedingHistoryItem
                {
                    Date = Locale_Reporting_Shared.OverallTotal_LineLabel.ToLowerInvariant(),
                    TotalCount = HistoryList.Sum(i => i.TotalCount),
                    TotalAmount = HistoryList.Sum(i => i.TotalAmount),
                });
            // With the example rows the total is count 3, amount 11, and the average is count 1.5,
            // amount 5.5. LINQ Average throws InvalidOperationException when there are no rows, so
            // this needs at least one activity.
            TotalAndAverageList.Add(new BottleFeedingHistoryItem
                {
                    Date = Locale_Reporting_Shared.AveragePerDay_LineLabel.ToLowerInvariant(),
                    TotalCount = Math.Round(HistoryList.Average(i => i.TotalCount), 1),
                    TotalAmount = Math.Round(HistoryList.Average(i => i.TotalAmount), 1),
                });
        }

        public void ClearHistoryList()
        {
            HistoryList = null;
            TotalAndAverageList = null;
        }
        #endregion // Public Methods

        #region Helpers
        /// <summary>
        /// Converts only when the item's unit differs from the user's UseMetric setting. Ounces
        /// become milliliters for metric users and milliliters become ounces otherwise, passing 0
        /// and 1 respectively to the conversion helpers.
        /// </summary>
        private decimal NormalizeAmount(decimal amount, bool isAmountMetric)
        {
            if (GlobalSettings.AppSettings.UserAccount.UseMetric)
            {
                if (isAmountMetric)
                    return amount;
                else
                    return amount.OuncesToMilliliters(0);
            }
            else
            {
                if (isAmountMetric)
                    return amount.MillilitersToOunces(1);
                else
                    return amount;
            }
        }
        #endregion // Helpers

        #region Sub Classes
        public class BottleFeedingHistoryItem
        {
            public string Date { get; set; }
            /// <summary>
            /// A double, so the average row can hold a fractional count such as 1.5.
            /// </summary>
            public double TotalCount { get; set; }
            public decimal TotalAmount { get; set; }
        }
        #endregion // Sub Classes
    }
}
