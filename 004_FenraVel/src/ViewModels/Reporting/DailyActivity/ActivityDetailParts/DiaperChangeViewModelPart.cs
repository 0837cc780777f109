/*
 * Turns diaper-change activities into one report row per calendar day, newest first, followed by
 * an overall total row and a per-day average row, all held in observable collections for binding.
 * UpdateHistoryList fills HistoryList first and then derives both summary rows from it. Summary
 * rows are appended rather than replaced, so ClearHistoryList, which nulls both collections for
 * the lazy getters to recreate, should run between updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.Setting.Reporting;
using FenraVel.ViewModels.Base;
using FenraVel.Resx.Reporting;

namespace FenraVel.ViewModels.Reporting.DailyActivity.ActivityDetailParts
{
	public class DiaperChangeViewModelPart : ReportingViewModel, IActivityDetailViewModelPart
	{
		public DiaperChangeViewModelPart(INavigationService navigationService)
			: base(navigationService)
		{
		}
		
		private RangeObservableCollection<DiaperChangeHistoryItem>_historyItems;
		public RangeObservableCollection<DiaperChangeHistoryItem> HistoryList
		{
			// Created lazily, so a read after ClearHistoryList has set it to null yields a new
			// empty collection rather than null.
			get { return _historyItems ?? (_historyItems = new RangeObservableCollection<DiaperChangeHistoryItem>()); }
			set {

				// Change notification fires only when the reference changes; edits to the contents
				// notify through the collection's own CollectionChanged.
				if (_historyItems == value)
					return;
				
				_historyItems = value;
				RaisePropertyChanged(() => HistoryList);
			}
		}

		private ObservableCollection<DiaperChangeHistoryItem>_totalAndAverageList;
		public ObservableCollection<DiaperChangeHistoryItem> TotalAndAverageList
		{
			get { return _totalAndAverageList ?? (_totalAndAverageList = new ObservableCollection<DiaperChangeHistoryItem>()); }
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
			// Every item is cast to DiaperChange, so the list must hold only that type. An item
			// with IsOpenAirAccident adds one to TotalWet on top of any count for its Type, so
			// TotalWet can exceed the Wet count while OverallTotal counts that item once.
			var newHistoryListGroupedByDay = newHistoryList
				.GroupBy(item => item.OccurredDate.Date)
				.OrderByDescending(dateGroup => dateGroup.Key)
				.Select(dateGroup => new DiaperChangeHistoryItem
				{
					Date = DateHelpers.DateToStringShortWithDayOfWeek(dateGroup.Key, true).ToLowerInvariant(),
					OverallTotal = dateGroup.Count(),
					TotalDirty = dateGroup.Count(i => ((DiaperChange)i).Type == DiaperChangeTypeEnum.Dirty),
					TotalDry = dateGroup.Count(i => ((DiaperChange)i).Type == DiaperChangeTypeEnum.Dry),
					TotalWet = dateGroup.Count(i => ((DiaperChange)i).Type == DiaperChangeTypeEnum.Wet) + dateGroup.Count(i => ((DiaperChange)i).IsOpenAirAccident),
					TotalWetAndDirty = dateGroup.Count(i => ((DiaperChange)i).Type == DiaperChangeTypeEnum.WetAndDirty)
				});

			HistoryList.ClearWithAddRange(newHistoryListGroupedByDay);
			// Sums run over the daily rows, so HistoryList must already hold this update's days.
			TotalAndAverageList.Add(new DiaperChangeHistoryItem
			{
				Date = Locale_Reporting_Shared.OverallTotal_LineLabel.ToLowerInvariant(),
				OverallTotal = HistoryList.Sum(i => i.OverallTotal),
				TotalDirty = HistoryList.Sum(i => i.TotalDirty),
				TotalDry = HistoryList.Sum(i => i.TotalDry),
				TotalWet = HistoryList.Sum(i => i.TotalWet),
				TotalWetAndDirty = HistoryList.Sum(i => i.TotalWetAndDirty)
			});

			// Average throws InvalidOperationException on an empty HistoryList, so at least one
			// activity is required. Example: daily totals of 5, 6 and 8 average 6.333…, which
			// rounds to 6.3.
			TotalAndAverageList.Add(new DiaperChangeHistoryItem
			{
				Date = Locale_Reporting_Shared.AveragePerDay_LineLabel.ToLowerInvariant(),
				OverallTotal = Math.Round(HistoryList.Average(i => i.OverallTotal), 1),
				TotalDirty = Math.Round(HistoryList.Average(i => i.TotalDirty), 1),
				TotalDry = Math.Round(HistoryList.Average(i => i.TotalDry), 1),
				TotalWet = Math.Round(HistoryList.Average(i => i.TotalWet), 1),
				TotalWetAndDirty = Math.Round(HistoryList.Average(i => i.TotalWetAndDirty), 1)
			});
		}

		public void ClearHistoryList()
		{
			HistoryList = null;
			TotalAndAverageList = null;
		}

		/// <summary>
		/// Serves as both a daily row and a summary row; the double fields let the average row hold
		/// fractions.
		/// </summary>
		public class DiaperChangeHistoryItem
		{
			public string Date { get; set; }
			public double OverallTotal { get; set; }
			public double TotalDirty { get; set; }
			public double TotalDry { get; set; }
			public double TotalWet { get; set; }
			public double TotalWetAndDirty { get; set; }
		}
	}
}
