/*
 * Builds a pumping report with one row per calendar day, newest first, holding the session count,
 * left, right and total amounts in the user's unit, and minute figures, followed by a total row
 * and a per-day average row. UpdateHistoryList groups the activities by date, passes each amount
 * through NormalizeAmount and fills HistoryList, then derives both summary rows from it. Summary
 * rows are appended, so ClearHistoryList, which nulls both collections for the lazy getters to
 * recreate, should run between updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.DataServiceClient;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Setting.Reporting;
using FenraVel.ViewModels.Base;
using FenraVel.Resx.Reporting;

namespace FenraVel.ViewModels.Reporting.DailyActivity.ActivityDetailParts
{
	public class PumpingViewModelPart : ReportingViewModel, IActivityDetailViewModelPart
	{
		public PumpingViewModelPart(INavigationService navigationService)
			: base(navigationService)
		{
		}
		
		private RangeObservableCollection<PumpingHistoryItem>_historyItems;
		public RangeObservableCollection<PumpingHistoryItem> HistoryList
		{
			// Created lazily, so a read after ClearHistoryList has set it to null yields a new
			// empty collection rather than null.
			get { return _historyItems ?? (_historyItems = new RangeObservableCollection<PumpingHistoryItem>()); }
			set {

				if (_historyItems == value)
					return;
				
				_historyItems = value;
				RaisePropertyChanged(() => HistoryList);
			}
		}

		private ObservableCollection<PumpingHistoryItem>_totalAndAverageList;
		public ObservableCollection<PumpingHistoryItem> TotalAndAverageList
		{
			get { return _totalAndAverageList ?? (_totalAndAverageList = new ObservableCollection<PumpingHistoryItem>()); }
			set {

				if (_totalAndAverageList == value)
					return;
				
				_totalAndAverageList = value;
				RaisePropertyChanged(() => TotalAndAverageList);
			}
		}

		public int HistoryCount { get { return HistoryList.Count; } }

		public void UpdateHistoryList(List<IActivity> newHistoryList, FamilyReportCalcSettings calcSettings)
		{
			// Every item is cast to Pumping. Amounts are normalized before summing, so entries
			// recorded in different units add up in one unit.
			var newHistoryListGroupedByDay = newHistoryList
				.GroupBy(item => item.OccurredDate.Date)
				.OrderByDescending(dateGroup => dateGroup.Key)
				.Select(dateGroup => new PumpingHistoryItem
				{
					Date = DateHelpers.DateToStringShortWithDayOfWeek(dateGroup.Key, true).ToLowerInvariant(),
					TotalCount = dateGroup.Count(),
					LeftTotalAmount = dateGroup.Sum(i => NormalizeAmount(((Pumping)i).LeftAmount, ((Pumping)i).IsMetric)),
					RightTotalAmount = dateGroup.Sum(i => NormalizeAmount(((Pumping)i).RightAmount, ((Pumping)i).IsMetric)),
					TotalAmount = dateGroup.Sum(i => NormalizeAmount(((Pumping)i).TotalAmount, ((Pumping)i).IsMetric)),
					AverageMinForDay = Math.Round(dateGroup.Average(i =>
					                                                {
						                                                // A one-sided session counts that side's minutes,
						                                                // and a two-sided session counts half of its total.
						                                                // Example: a right-only 600 s session gives 10, and
						                                                // a two-sided 1500 s session gives 1500/60 = 25,
						                                                // then 25/2 = 12 under integer division, so that day
						                                                // averages 11.0.
						                                                var pumpingItem = ((Pumping)i);
						                                                if (pumpingItem.LeftSessionLengthInSeconds == 0)
							                                                return pumpingItem.RightSessionLengthInSeconds/60;
						                                                if (pumpingItem.RightSessionLengthInSeconds == 0)
							                                                return pumpingItem.LeftSessionLengthInSeconds/60;
						                                                return pumpingItem.TotalSessionLengthInSeconds/60/2;
					                                                }),1),
					TotalMins = dateGroup.Sum(i => ((Pumping)i).TotalSessionLengthInSeconds/60)
				});

			HistoryList.ClearWithAddRange(newHistoryListGroupedByDay);
			// The total row stores the sum of the daily TotalMins in AverageMinForDay, so that
			// column shows total minutes here; TotalMins stays 0 on both summary rows.
			TotalAndAverageList.Add(new PumpingHistoryItem
			{
				Date = Locale_Reporting_Shared.OverallTotal_LineLabel.ToLowerInvariant(),
				TotalCount = HistoryList.Sum(i => i.TotalCount),
				LeftTotalAmount = HistoryList.Sum(i => i.LeftTotalAmount),
				RightTotalAmount = HistoryList.Sum(i => i.RightTotalAmount),
				TotalAmount = HistoryList.Sum(i => i.TotalAmount),
				AverageMinForDay = HistoryList.Sum(i => i.TotalMins)
			});

			// AverageMinForDay here is the mean of the daily averages, so each day weighs the same
			// whatever its session count. Average throws InvalidOperationException when
			// HistoryList is empty.
			TotalAndAverageList.Add(new PumpingHistoryItem
			{
				Date = Locale_Reporting_Shared.AveragePerDay_LineLabel.ToLowerInvariant(),
				TotalCount = Math.Round(HistoryList.Average(i => i.TotalCount), 1),
				LeftTotalAmount = Math.Round(HistoryList.Average(i => i.LeftTotalAmount), 1),
				RightTotalAmount = Math.Round(HistoryList.Average(i => i.RightTotalAmount), 1),
				TotalAmount = Math.Round(HistoryList.Average(i => i.TotalAmount), 1),
				AverageMinForDay = Math.Round(HistoryList.Average(i => i.AverageMinForDay), 1)
			});
		}

		public void ClearHistoryList()
		{
			HistoryList = null;
			TotalAndAverageList = null;
		}

		/// <summary>
		/// Reads the account's metric setting on every call. An amount already in the user's unit
		/// is returned unchanged; otherwise MathHelpers converts it, with 0 as the second argument
		/// toward milliliters and 1 toward ounces.
		/// </summary>
		private decimal NormalizeAmount(decimal amount, bool isAmountMetric)
		{
			if (GlobalSettings.AppSettings.UserAccount.UseMetric)
			{
				if (isAmountMetric)
					return amount;
				else
					return MathHelpers.OuncesToMilliliters(amount, 0);
			}
			else
			{
				if (isAmountMetric)
					return MathHelpers.MillilitersToOunces(amount, 1);
				else
					return amount;
			}
		}


		/// <summary>
		/// Used for both daily and summary rows. Amounts are decimal, while the count and average
		/// minutes are double so that averages keep a fraction.
		/// </summary>
		public class PumpingHistoryItem
		{
			public string Date { get; set; }
			public double TotalCount { get; set; }
			public decimal RightTotalAmount { get; set; }
			public decimal LeftTotalAmount { get; set; }
			public decimal TotalAmount { get; set; }
			public int TotalMins { get; set; }
			public double AverageMinForDay { get; set; }
		}
	}
}
