/*
 * Turns the breast feedings in a report into chart data for the statistics screen. RefreshData
 * hands one generator per refresh the report range and data. The generator then builds per-period
 * series for left, right, total, interruption and overall minutes, and for the session count. Each
 * series is reduced with the base class's average-or-median helper. RefreshHourlyPattern then lays
 * each feeding out on a time-of-day axis, in two views: split into left, right and paused
 * segments, and as a single block per feeding. The base class's public RefreshData overload must
 * run first, since every calculation here reads ReportData, the range and DailyData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts
{
	public class BreastFeedingStatViewModelPart : Base.StatViewModelPartBase
	{
		public BreastFeedingStatViewModelPart(global::FenraVel.Contracts.Services.Navigation.INavigationService navigationService) : base(navigationService)
		{
		}

		/// <summary>
		/// Computed from DailySessionCountChartItems, so it has no setter of its own. RefreshData
		/// raises its notification by hand after that series is rebuilt. It throws if read before
		/// the first refresh, while the series is still null.
		/// </summary>
		public bool IsAnyFeedings => DailySessionCountChartItems.DailyItems.Any(c => c.Value > 0);

		private bool _hasBreastFeedingIntervals;

		public bool HasBreastFeedingIntervals
		{
			get { return _hasBreastFeedingIntervals; }
			set
			{
				if (value == _hasBreastFeedingIntervals)
					return;

				_hasBreastFeedingIntervals = value;
				RaisePropertyChanged("HasBreastFeedingIntervals");
			}
		}

		private ChartHelpers.DailyWeeklyMonthlyChartItems<ChartHelpers.ChartItem> _leftDailyAmountChartItems;

		public ChartHelpers.DailyWeeklyMonthlyChartItems<ChartHelpers.ChartItem> LeftDailyAmountChartItems
		{
			get { return _leftDailyAmountChartItems; }
			set
			{
				if (value == _leftDailyAmountChartItems)
					return;

				_leftDailyAmountChartItems = value;
				RaisePropertyChanged("LeftDailyAmountChartItems");
			}
		}

		private ChartHelpers.DailyWeeklyMonthlyChartItems<ChartHelpers.ChartItem> _rightDailyAmountChartItems;

		public ChartHelpers.DailyWeeklyMonthlyChartItems<ChartHelpers.ChartItem> RightDailyAmountChartItems
		{
			get { return _rightDailyAmountChartItems; }
			set
			{
				if (value == _rightDailyAmountChartItems)
					return;

				_rightDailyAmountChartItems = value;
				RaisePropertyChanged("RightDailyAmountChartItems");
			}
		}

		private ChartHelpers.DailyWeeklyMonthlyChartItems<ChartHelpers.ChartItem> _totalDailyAmountChartItems;

		public ChartHelpers.DailyWeeklyMonthlyChartItems<ChartHelpers.ChartItem> TotalDailyAmountChartItems
		{
			get { return _totalDailyAmountChartItems; }
			set
			{
				if (value == _totalDailyAmountChartItems)
					return;

				_totalDailyAmountChartItems = value;
				RaisePropertyChanged("TotalDailyAmountChartItems");
			}
		}

		private ChartHelpers.DailyWeeklyMonthlyChartItems<ChartHelpers.ChartItem> _interruptionDailyAmountChartItems;

		public ChartHelpers.DailyWeeklyMonthlyChartItems<ChartHelpers.ChartItem> InterruptionDailyAmountChartItems
		{
			get { return _interruptionDailyAmountChartItems; }
			set
			{
				if (value == _interruptionDailyAmountChartItems)
					return;

				_interruptionDailyAmountChartItems = value;
				RaisePropertyChanged("InterruptionDailyAmountChartItems");
			}
		}

		private ChartHelpers.DailyWeeklyMonthlyChartItems<ChartHelpers.ChartItem> _totalOverallDailyAmountChartItems;

		public ChartHelpers.DailyWeeklyMonthlyChartItems<ChartHelpers.ChartItem> TotalOverallDailyAmountChartItems
		{
			get { return _totalOverallDailyAmountChartItems; }
			set
			{
				if (value == _totalOverallDailyAmountChartItems)
					return;

				_totalOverallDailyAmountChartItems = value;
				RaisePropertyChanged("TotalOverallDailyAmountChartItems");
			}
		}

		private ChartHelpers.DailyWeeklyMonthlyChartItems<ChartHelpers.ChartItem> _dailySessionCountChartItems;

		public ChartHelpers.DailyWeeklyMonthlyChartItems<ChartHelpers.ChartItem> DailySessionCountChartItems
		{
			get { return _dailySessionCountChartItems; }
			set
			{
				if (value == _dailySessionCountChartItems)
					return;

				_dailySessionCountChartItems = value;
				RaisePropertyChanged("DailySessionCountChartItems");
			}
		}

		private List<Base.HourlyPatternChartItem> _leftAndRightHourlyPatternSessions;

		public List<Base.HourlyPatternChartItem> LeftAndRightHourlyPatternSessions
		{
			get { return _leftAndRightHourlyPatternSessions; }
			set
			{
				if (value == _leftAndRightHourlyPatternSessions)
					return;

				_leftAndRightHourlyPatternSessions = value;
				RaisePropertyChanged("LeftAndRightHourlyPatternSessions");
			}
		}

		private List<Base.HourlyPatternChartItem> _HourlyPatternSessions;

		public List<Base.HourlyPatternChartItem> HourlyPatternSessions
		{
			get { return _HourlyPatternSessions; }
			set
			{
				if (value == _HourlyPatternSessions)
					return;

				_HourlyPatternSessions = value;
				RaisePropertyChanged("HourlyPatternSessions");
			}
		}

		protected override Task RefreshData()
		{
			// True when at least one feeding has timed intervals, meaning its left and right
			// segments were timed rather than only totalled.
			HasBreastFeedingIntervals = ReportData.BreastFeedings.Any(b => b.Intervals.Any());

			// One generator serves all six series below, so they all share the same range and
			// report data.
			var helper = new ChartHelpers.DayWeekMonthChartItemGenerator<global::FenraVel.Models.DailyActivity.BreastFeeding>(RangeStart, RangeEnd, ReportData);

			// In each call the first lambda reduces a group of feedings to one decimal. The second
			// reduces the produced items' Values through CalcAvgOrMed, so DailyData's calculation
			// method decides between average and median.
			LeftDailyAmountChartItems = helper.GenerateDailyWeeklyMonthlyChartItems(a => a.Sum(b => b.LeftBreastSessionLengthInMinutes), c => CalcAvgOrMed(c.Select(d => d.Value)));
			RightDailyAmountChartItems = helper.GenerateDailyWeeklyMonthlyChartItems(a => a.Sum(b => b.RightBreastSessionLengthInMinutes), c => CalcAvgOrMed(c.Select(d => d.Value)));
			TotalDailyAmountChartItems = helper.GenerateDailyWeeklyMonthlyChartItems(a => a.Sum(b => b.TotalSessionLengthInMinutes), c => CalcAvgOrMed(c.Select(d => d.Value)));
			// TotalInterruptionMinutes is a TimeSpan, so its TotalMinutes double is summed and
			// then cast to decimal to match the other series.
			InterruptionDailyAmountChartItems = helper.GenerateDailyWeeklyMonthlyChartItems(a => (decimal)(a.Sum(b => b.TotalInterruptionMinutes.TotalMinutes)), c => CalcAvgOrMed(c.Select(d => d.Value)));
			// Overall time adds the interruption minutes to the session length for each feeding.
			// For example, 12 minutes of session plus 3 of interruption gives 15.
			TotalOverallDailyAmountChartItems = helper.GenerateDailyWeeklyMonthlyChartItems(a => a.Sum(b => b.TotalSessionLengthInMinutes + (decimal)b.TotalInterruptionMinutes.TotalMinutes), c => CalcAvgOrMed(c.Select(d => d.Value)));

			// Counts feedings per group instead of summing minutes. IsAnyFeedings reads this
			// series.
			DailySessionCountChartItems = helper.GenerateDailyWeeklyMonthlyChartItems(a => a.Count(), c => CalcAvgOrMed(c.Select(d => d.Value)));

			RefreshHourlyPattern();

			// IsAnyFeedings depends on the series just replaced, so its change is raised after all
			// series are set.
			RaisePropertyChanged("IsAnyFeedings");

			// All the work above runs synchronously, so an already completed task is returned.
			return Task.FromResult(true);
		}

		/// <summary>
		/// Builds the two time-of-day series. LeftAndRightHourlyPatternSessions holds one segment
		/// per breast side or pause, and HourlyPatternSessions holds one block per whole feeding.
		/// Both lists are replaced in full, never appended to.
		/// </summary>
		private void RefreshHourlyPattern()
		{
			var bf = ReportData.BreastFeedings;

			var leftAndRightSessions = new List<Base.HourlyPatternChartItem>();

			foreach (var feeding in bf)
			{
				// Without intervals only the per-side totals are known, so segment start times are
				// rebuilt from OccurredDate. The side named by LastUsedBreast is placed after the
				// other side.
				if (feeding.Intervals.Count == 0)
				{
					if (feeding.LeftBreastSessionLengthInMinutes > 0)
					{
						var left = feeding.OccurredDate;
						// For example, a feeding at 08:00 with 5 right minutes, 10 left minutes
						// and LastUsedBreast Left puts the left segment at 08:05, giving
						// StartTimeMinutes 485. The right segment stays at 08:00.
						if (feeding.RightBreastSessionLengthInMinutes > 0 && feeding.LastUsedBreast == global::FenraVel.Models.Enums.BreastEnum.Left)
						{
							left = left.AddMinutes((double)feeding.RightBreastSessionLengthInMinutes);
						}
						leftAndRightSessions.Add(new Base.HourlyPatternChartItem
						{
							Date = feeding.OccurredDate.Date,
							StartTimeMinutes = (int)(left.TimeOfDay.TotalMinutes),
							TotalSessionLengthInMinutes = (double)feeding.LeftBreastSessionLengthInMinutes,
							Type = Base.ChartItemTypeEnum.BreastFeedingLeft
						});
					}
					// Mirror of the left case: the right segment moves past the left minutes only
					// when both sides were used and Right was the last one used.
					if (feeding.RightBreastSessionLengthInMinutes > 0)
					{
						var right = feeding.OccurredDate;
						if (feeding.LeftBreastSessionLengthInMinutes > 0 && feeding.LastUsedBreast == global::FenraVel.Models.Enums.BreastEnum.Right)
						{
							right = right.AddMinutes((double)feeding.LeftBreastSessionLengthInMinutes);
						}
						leftAndRightSessions.Add(new Base.HourlyPatternChartItem
						{
							Date = feeding.OccurredDate.Date,
							StartTimeMinutes = (int)(right.TimeOfDay.TotalMinutes),
							TotalSessionLengthInMinutes = (double)feeding.RightBreastSessionLengthInMinutes,
							Type = Base.ChartItemTypeEnum.BreastFeedingRight
						});
					}
				}
				else
				{
					// With intervals each timed segment is plotted as recorded. The start is
					// floored and the length rounded up, so an interval starting at 08:03:40 and
					// lasting 4:10 becomes start 483 with length 5.
					leftAndRightSessions.AddRange(feeding.Intervals.Select(fs => new Base.HourlyPatternChartItem
					{
						Date = fs.Started.Date,
						StartTimeMinutes = (int)Math.Floor(fs.Started.TimeOfDay.TotalMinutes),
						TotalSessionLengthInMinutes = Math.Ceiling(fs.Length.TotalMinutes),
						Type = fs.BreastSide == global::FenraVel.Models.Enums.BreastEnum.Left ? Base.ChartItemTypeEnum.BreastFeedingLeft : Base.ChartItemTypeEnum.BreastFeedingRight
					}));
					// Zero-length interruptions are dropped. The plotted length is taken from
					// PauseEnded minus PauseStarted, rounded up, and the Date comes from the pause
					// start.
					leftAndRightSessions.AddRange(feeding.PausedForInterruptionsSummaryForReporting.SelectMany(s => s.Interruptions).Where(i => i.Length != TimeSpan.Zero).Select(i => new Base.HourlyPatternChartItem
					{
						Date = i.PauseStarted.Date,
						StartTimeMinutes = (int)Math.Floor(i.PauseStarted.TimeOfDay.TotalMinutes),
						TotalSessionLengthInMinutes = Math.Ceiling((i.PauseEnded - i.PauseStarted).TotalMinutes),
						Type = Base.ChartItemTypeEnum.BreastFeedingPaused
					}));
				}
			}

			LeftAndRightHourlyPatternSessions = leftAndRightSessions;

			// One block per feeding, from OccurredDate and spanning TotalSessionLengthInMinutes.
			// The int cast drops any seconds from the start minute.
			HourlyPatternSessions = bf.Select(feeding => new Base.HourlyPatternChartItem
			{
				Date = feeding.OccurredDate.Date,
				StartTimeMinutes = (int)(feeding.OccurredDate.TimeOfDay.TotalMinutes),
				TotalSessionLengthInMinutes = (double)feeding.TotalSessionLengthInMinutes,
				Type = Base.ChartItemTypeEnum.BreastFeedingSession
			}).ToList();
		}
	}
}
