/*
 * Builds bottle feeding statistics for a report. Each feeding's content items are sorted into
 * breast milk, formula and other by matching their Contents string against the BottleContents
 * reporting groups read from the family settings store. RefreshData loads those groups, builds
 * three matching predicates and feeds them to a day/week/month chart generator over RangeStart,
 * RangeEnd and ReportData. The generator fills amount and count charts per category and in total,
 * then RefreshHourlyPattern and RefreshAvgMedData run. RefreshAvgMedData reads the daily chart
 * properties, so it must run after they are assigned. The IsAny flags have no setters, so their
 * change notifications are raised at the end of RefreshData.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base;
using FenraVel.Common.PCL.ViewModels.Reporting.ChartHelpers;
using FenraVel.Resx.Reporting;
using System.Collections.Generic;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Setting.Reporting;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts
{
	public class BottleFeedingStatViewModelPart : StatViewModelPartBase
	{
		/// <summary>
		/// Source of the reporting group settings that decide which bottle contents count as breast
		/// milk or formula; used only in RefreshData.
		/// </summary>
		private readonly IFamilySettingsStore _familySettingsStore;

		public BottleFeedingStatViewModelPart(
			FenraVel.Contracts.Services.Navigation.INavigationService navigationService,
			IFamilySettingsStore familySettingsStore
		)
			: base(navigationService)
		{
			_familySettingsStore = familySettingsStore;
		}

		#region Properties

		/// <summary>
		/// Axis label text built in RefreshData by inserting MeasurementScale into a localized
		/// format string.
		/// </summary>
		private string _totalAmountAxisLabel;

		public string TotalAmountAxisLabel
		{
			get { return _totalAmountAxisLabel; }
			set
			{
				// Same-value guard shared by every setter here: assigning the current value again
				// raises no PropertyChanged.
				if (value == _totalAmountAxisLabel)
				{
					return;
				}
				_totalAmountAxisLabel = value;
				RaisePropertyChanged(() => TotalAmountAxisLabel);
			}
		}

		private string _amountPerBottleLabel;

		public string AmountPerBottleLabel
		{
			get { return _amountPerBottleLabel; }
			set
			{
				if (value == _amountPerBottleLabel)
				{
					return;
				}
				_amountPerBottleLabel = value;
				RaisePropertyChanged(() => AmountPerBottleLabel);
			}
		}

		public bool IsAnyBreastMilk
		{
			// The null-conditional plus "== true" makes this false before RefreshData has assigned
			// the chart, instead of throwing. A category counts as recorded only if some daily
			// bucket sums above zero, so zero-amount entries alone leave it false.
			get { return BreastMilkDailyAmountChartItems?.DailyItems.Any(c => c.Value > 0M) == true; }
		}

		public bool IsAnyFormula
		{
			get { return FormulaDailyAmountChartItems?.DailyItems.Any(c => c.Value > 0M) == true; }
		}

		public bool IsAnyOther
		{
			get { return OtherDailyAmountChartItems?.DailyItems.Any(c => c.Value > 0M) == true; }
		}

		public bool IsAnyBottleFeeding
		{
			get { return IsAnyBreastMilk || IsAnyFormula || IsAnyOther; }
		}

		/// <summary>
		/// True when at least two of the three categories have data. For example, breast milk and
		/// other recorded with no formula gives true; formula alone gives false.
		/// </summary>
		public bool IsMoreThanOneTypeRecorded { get { return (IsAnyBreastMilk && IsAnyFormula) || (IsAnyBreastMilk && IsAnyOther) || (IsAnyFormula && IsAnyOther); } }

		#region Breast milk fields

		/// <summary>
		/// Daily, weekly and monthly amount chart for content items matching the breast milk group,
		/// assigned in RefreshData and later read by RefreshAvgMedData for per-day figures.
		/// </summary>
		private DailyWeeklyMonthlyChartItems<ChartItem> _breastMilkDailyAmountChartItems;

		public DailyWeeklyMonthlyChartItems<ChartItem> BreastMilkDailyAmountChartItems
		{
			get
			{
				return _breastMilkDailyAmountChartItems;
			}
			set
			{
				if (value == _breastMilkDailyAmountChartItems)
				{
					return;
				}
				_breastMilkDailyAmountChartItems = value;
				RaisePropertyChanged(() => BreastMilkDailyAmountChartItems);
			}
		}

		private DailyWeeklyMonthlyChartItems<ChartItem> _formulaDailyAmountChartItems;

		public DailyWeeklyMonthlyChartItems<ChartItem> FormulaDailyAmountChartItems
		{
			get
			{
				return _formulaDailyAmountChartItems;
			}
			set
			{
				if (value == _formulaDailyAmountChartItems)
				{
					return;
				}
				_formulaDailyAmountChartItems = value;
				RaisePropertyChanged(() => FormulaDailyAmountChartItems);
			}
		}

		private DailyWeeklyMonthlyChartItems<ChartItem> _otherDailyAmountChartItems;

		public DailyWeeklyMonthlyChartItems<ChartItem> OtherDailyAmountChartItems
		{
			get
			{
				return _otherDailyAmountChartItems;
			}
			set
			{
				if (value == _otherDailyAmountChartItems)
				{
					return;
				}
				_otherDailyAmountChartItems = value;
				RaisePropertyChanged(() => OtherDailyAmountChartItems);
			}
		}

		/// <summary>
		/// Combined amount chart summing every content item, whatever its category.
		/// </summary>
		private DailyWeeklyMonthlyChartItems<ChartItem> _totalDailyAmountChartItems;

		public DailyWeeklyMonthlyChartItems<ChartItem> TotalDailyAmountChartItems
		{
			get
			{
				return _totalDailyAmountChartItems;
			}
			set
			{
				if (value == _totalDailyAmountChartItems)
				{
					return;
				}
				_totalDailyAmountChartItems = value;
				RaisePropertyChanged(() => TotalDailyAmountChartItems);
			}
		}

		/// <summary>
		/// Count charts count matching content items, so one bottle holding two breast milk entries
		/// adds 2 here.
		/// </summary>
		private DailyWeeklyMonthlyChartItems<ChartItem> _breastMilkDailyCountChartItems;

		public DailyWeeklyMonthlyChartItems<ChartItem> BreastMilkDailyCountChartItems
		{
			get
			{
				return _breastMilkDailyCountChartItems;
			}
			set
			{
				if (value == _breastMilkDailyCountChartItems)
				{
					return;
				}
				_breastMilkDailyCountChartItems = value;
				RaisePropertyChanged(() => BreastMilkDailyCountChartItems);
			}
		}

		private DailyWeeklyMonthlyChartItems<ChartItem> _formulaDailyCountChartItems;

		public DailyWeeklyMonthlyChartItems<ChartItem> FormulaDailyCountChartItems
		{
			get
			{
				return _formulaDailyCountChartItems;
			}
			set
			{
				if (value == _formulaDailyCountChartItems)
				{
					return;
				}
				_formulaDailyCountChartItems = value;
				RaisePropertyChanged(() => FormulaDailyCountChartItems);
			}
		}

		private DailyWeeklyMonthlyChartItems<ChartItem> _otherDailyCountChartItems;

		public DailyWeeklyMonthlyChartItems<ChartItem> OtherDailyCountChartItems
		{
			get
			{
				return _otherDailyCountChartItems;
			}
			set
			{
				if (value == _otherDailyCountChartItems)
				{
					return;
				}
				_otherDailyCountChartItems = value;
				RaisePropertyChanged(() => OtherDailyCountChartItems);
			}
		}

		/// <summary>
		/// Total count chart counts feedings, not content items. A bottle with one formula and one
		/// other entry adds 1 to formula, 1 to other and 1 here, so category counts can sum to more
		/// than the total.
		/// </summary>
		private DailyWeeklyMonthlyChartItems<ChartItem> _totalDailyCountChartItems;

		public DailyWeeklyMonthlyChartItems<ChartItem> TotalDailyCountChartItems
		{
			get
			{
				return _totalDailyCountChartItems;
			}
			set
			{
				if (value == _totalDailyCountChartItems)
				{
					return;
				}
				_totalDailyCountChartItems = value;
				RaisePropertyChanged(() => TotalDailyCountChartItems);
			}
		}

		/// <summary>
		/// One entry per matching content item, positioned by the parent feeding's time; filled by
		/// RefreshHourlyPattern.
		/// </summary>
		private List<HourlyPatternChartItem> _breastMilkHourlyPatternItems;

		public List<HourlyPatternChartItem> BreastMilkHourlyPatternItems
		{
			get
			{
				return _breastMilkHourlyPatternItems;
			}
			set
			{
				if (value == _breastMilkHourlyPatternItems)
				{
					return;
				}
				_breastMilkHourlyPatternItems = value;
				RaisePropertyChanged(() => BreastMilkHourlyPatternItems);
			}
		}

		#endregion Breast milk fields

		#region Formula fields

		private List<HourlyPatternChartItem> _formulaHourlyPatternItems;

		public List<HourlyPatternChartItem> FormulaHourlyPatternItems
		{
			get
			{
				return _formulaHourlyPatternItems;
			}
			set
			{
				if (value == _formulaHourlyPatternItems)
				{
					return;
				}
				_formulaHourlyPatternItems = value;
				RaisePropertyChanged(() => FormulaHourlyPatternItems);
			}
		}

		#endregion Formula fields

		#region Other fields

		private List<HourlyPatternChartItem> _otherHourlyPatternItems;

		public List<HourlyPatternChartItem> OtherHourlyPatternItems
		{
			get
			{
				return _otherHourlyPatternItems;
			}
			set
			{
				if (value == _otherHourlyPatternItems)
				{
					return;
				}
				_otherHourlyPatternItems = value;
				RaisePropertyChanged(() => OtherHourlyPatternItems);
			}
		}

		#endregion Other fields

		#region Combined values fields

		/// <summary>
		/// Merged list of the three category pattern lists, used when all bottle types are shown
		/// together.
		/// </summary>
		private List<HourlyPatternChartItem> _allHourlyPatternItems;

		public List<HourlyPatternChartItem> AllHourlyPatternItems
		{
			get { return _allHourlyPatternItems; }
			set
			{
				if (value == _allHourlyPatternItems)
				{
					return;
				}
				_allHourlyPatternItems = value;
				RaisePropertyChanged(() => AllHourlyPatternItems);
			}
		}

		#endregion Combined values fields

		#region Average/Median values

		/// <summary>
		/// Average/median fields are assigned by RefreshAvgMedData from data before today.
		/// </summary>
		private decimal _breastMilkAmountPerBottle;

		public decimal BreastMilkAmountPerBottle
		{
			get { return _breastMilkAmountPerBottle; }
			set
			{
				if (value == _breastMilkAmountPerBottle)
				{
					return;
				}
				_breastMilkAmountPerBottle = value;
				RaisePropertyChanged(() => BreastMilkAmountPerBottle);
			}
		}

		private decimal _breastMilkAmountPerDay;

		public decimal BreastMilkAmountPerDay
		{
			get { return _breastMilkAmountPerDay; }
			set
			{
				if (value == _breastMilkAmountPerDay)
				{
					return;
				}
				_breastMilkAmountPerDay = value;
				RaisePropertyChanged(() => BreastMilkAmountPerDay);
			}
		}

		private decimal _breastMilkCountPerDay;

		public decimal BreastMilkCountPerDay
		{
			get { return _breastMilkCountPerDay; }
			set
			{
				if (value == _breastMilkCountPerDay)
				{
					return;
				}
				_breastMilkCountPerDay = value;
				RaisePropertyChanged(() => BreastMilkCountPerDay);
			}
		}

		private decimal _formulaAmountPerBottle;

		public decimal FormulaAmountPerBottle
		{
			get { return _formulaAmountPerBottle; }
			set
			{
				if (value == _formulaAmountPerBottle)
				{
					return;
				}
				_formulaAmountPerBottle = value;
				RaisePropertyChanged(() => FormulaAmountPerBottle);
			}
		}

		private decimal _formulaAmountPerDay;

		public decimal FormulaAmountPerDay
		{
			get { return _formulaAmountPerDay; }
			set
			{
				if (value == _formulaAmountPerDay)
				{
					return;
				}
				_formulaAmountPerDay = value;
				RaisePropertyChanged(() => FormulaAmountPerDay);
			}
		}

		private decimal _formulaCountPerDay;

		public decimal FormulaCountPerDay
		{
			get { return _formulaCountPerDay; }
			set
			{
				if (value == _formulaCountPerDay)
				{
					return;
				}
				_formulaCountPerDay = value;
				RaisePropertyChanged(() => FormulaCountPerDay);
			}
		}

		private decimal _otherAmountPerBottle;

		public decimal OtherAmountPerBottle
		{
			get { return _otherAmountPerBottle; }
			set
			{
				if (value == _otherAmountPerBottle)
				{
					return;
				}
				_otherAmountPerBottle = value;
				RaisePropertyChanged(() => OtherAmountPerBottle);
			}
		}

		private decimal _otherAmountPerDay;

		public decimal OtherAmountPerDay
		{
			get { return _otherAmountPerDay; }
			set
			{
				if (value == _otherAmountPerDay)
				{
					return;
				}
				_otherAmountPerDay = value;
				RaisePropertyChanged(() => OtherAmountPerDay);
			}
		}

		private decimal _otherCountPerDay;

		public decimal OtherCountPerDay
		{
			get { return _otherCountPerDay; }
			set
			{
				if (value == _otherCountPerDay)
				{
					return;
				}
				_otherCountPerDay = value;
				RaisePropertyChanged(() => OtherCountPerDay);
			}
		}

		private decimal _totalAmountPerBottle;

		public decimal TotalAmountPerBottle
		{
			get { return _totalAmountPerBottle; }
			set
			{
				if (value == _totalAmountPerBottle)
				{
					return;
				}
				_totalAmountPerBottle = value;
				RaisePropertyChanged(() => TotalAmountPerBottle);
			}
		}

		private decimal _totalAmountPerDay;

		public decimal TotalAmountPerDay
		{
			get { return _totalAmountPerDay; }
			set
			{
				if (value == _totalAmountPerDay)
				{
					return;
				}
				_totalAmountPerDay = value;
				RaisePropertyChanged(() => TotalAmountPerDay);
			}
		}

		private decimal _totalCountPerDay;

		public decimal TotalCountPerDay
		{
			get { return _totalCountPerDay; }
			set
			{
				if (value == _totalCountPerDay)
				{
					return;
				}
				_totalCountPerDay = value;
				RaisePropertyChanged(() => TotalCountPerDay);
			}
		}

		#endregion Average/Median values

		#endregion Properties

		/// <summary>
		/// Recomputes every statistic. The order matters: charts first, then hourly patterns, then
		/// averages that read the charts, then notifications for the derived flags.
		/// </summary>
		protected override async Task RefreshData()
		{
			// Both labels embed the current MeasurementScale, so they are rebuilt on every refresh
			// in case the scale changed.
			TotalAmountAxisLabel = string.Format(Locale_ActivityStats.BottleFeeding_AvgMed_FormattedTotalAmount, MeasurementScale);
			AmountPerBottleLabel = string.Format(Locale_ActivityStats.BottleFeeding_AvgMed_FormattedAmountPerBottle, MeasurementScale);

			var appSservice = FenraVel.Common.Services.GlobalSettings.AppSettings;
			// Awaited before any chart is built, because category membership depends on these
			// groups.
			var referenceData = await _familySettingsStore.GetReferenceDataReportSettingsForType(appSservice, ReferenceDataTypeEnum.BottleContents);

			// Materialized once so both FirstOrDefault lookups scan the same array.
			ReferenceDataReportingGroup[] referenceGroups = referenceData.Groups.ToArray();

			// Groups are found by comparing GroupName with localized resource strings. A missing
			// group gives null, which the next lines turn into an empty list.
			var groupBreastMilk = referenceGroups.FirstOrDefault(g => g.GroupName == FenraVel.Resx.Settings.Reporting.Locale_ReferenceDataReportingGroups.BottleFeeding_Group_BreastMilk);
			var groupFormula = referenceGroups.FirstOrDefault(g => g.GroupName == FenraVel.Resx.Settings.Reporting.Locale_ReferenceDataReportingGroups.BottleFeeding_Group_Formula);
			var breastMilkItems = groupBreastMilk?.Items ?? new System.Collections.ObjectModel.ObservableCollection<string>();
			var formulaItems = groupFormula?.Items ?? new System.Collections.ObjectModel.ObservableCollection<string>();

			// Membership is an exact string match on Contents. A value listed in both groups
			// satisfies both this and the formula predicate, and is never "other".
			Func<BottleFeedingContent, bool> breastMilkItemsFunc = a => breastMilkItems.Any(b => b == a.Contents);
			Func<BottleFeedingContent, bool> formulaItemsFunc = a => formulaItems.Any(b => b == a.Contents);
			// "Other" means in neither list. With both lists empty, All returns true for every
			// item, so every content item falls into other. For example, breast milk {X}, formula
			// {Y}: content Z is other, content X is breast milk.
			Func<BottleFeedingContent, bool> otherItemsFunc = a => breastMilkItems.All(b => b != a.Contents) && formulaItems.All(b => b != a.Contents);

			// One generator is reused for all eight charts, so they share the same range and
			// source data.
			var generator = new DayWeekMonthChartItemGenerator<BottleFeeding>(RangeStart, RangeEnd, ReportData);

			#region Set chart item fields

			#region Breast milk

			// The first delegate turns the feedings of one period into a single decimal. The
			// second reduces the tracker's values through CalcAvgOrMed. Each amount passes through
			// NormalizeLiquidAmount with its IsMetric flag, so metric and non-metric entries are
			// summed on one scale.
			BreastMilkDailyAmountChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(data =>
			{
				return
					data
						.SelectMany(a => a.ContentItems)
						.Where(breastMilkItemsFunc)
						.Sum(a => NormalizeLiquidAmount(a.Amount, a.IsMetric));
			}, tracker =>
			{
				// Every chart below uses the same reducer, so all summaries follow whatever
				// average-or-median choice CalcAvgOrMed applies.
				return CalcAvgOrMed(tracker.Select(d => d.Value));
			});

			#endregion Breast milk

			#region Formula

			FormulaDailyAmountChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(data =>
			{
				return
					data
						.SelectMany(a => a.ContentItems)
						.Where(formulaItemsFunc)
						.Sum(a => NormalizeLiquidAmount(a.Amount, a.IsMetric));
			}, tracker => CalcAvgOrMed(tracker.Select(d => d.Value)));

			#endregion Formula

			#region Other

			OtherDailyAmountChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(data =>
			{
				return
					data
						.SelectMany(a => a.ContentItems)
						.Where(otherItemsFunc)
						.Sum(a => NormalizeLiquidAmount(a.Amount, a.IsMetric));
			}, tracker => CalcAvgOrMed(tracker.Select(d => d.Value)));

			#endregion Other

			#region Combined values

			// No predicate is applied here, so every content item is summed. An item matching both
			// groups is counted once here but in both category charts.
			TotalDailyAmountChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(data =>
			{
				return
					data
					.SelectMany(a => a.ContentItems)
					.Sum(a => NormalizeLiquidAmount(a.Amount, a.IsMetric));
			}, tracker => CalcAvgOrMed(tracker.Select(d => d.Value)));

			#endregion Combined values

			#region Breast milk

			// Count with the predicate counts content items across all feedings in the bucket. A
			// period with no matches yields 0.
			BreastMilkDailyCountChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(data =>
			{
				return data.SelectMany(a => a.ContentItems).Count(breastMilkItemsFunc);
			}, tracker => CalcAvgOrMed(tracker.Select(d => d.Value)));
			#endregion Breast milk

			#region Formula

			FormulaDailyCountChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(data =>
			{
				return data.SelectMany(a => a.ContentItems).Count(formulaItemsFunc);
			}, tracker => CalcAvgOrMed(tracker.Select(d => d.Value)));

			#endregion Formula

			#region Other

			OtherDailyCountChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(data =>
			{
				return data.SelectMany(a => a.ContentItems).Count(otherItemsFunc);
			}, tracker => CalcAvgOrMed(tracker.Select(d => d.Value)));

			#endregion Other

			#region Combined values

			TotalDailyCountChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(data =>
			{
				// Counts feedings rather than content items, unlike the three category count
				// charts above.
				return data.Count();
			}, tracker => CalcAvgOrMed(tracker.Select(d => d.Value)));

			#endregion Combined values

			#endregion Set chart item fields

			#region Set hourly pattern fields

			// Uses the same predicates as the charts so pattern categories agree with chart
			// categories.
			RefreshHourlyPattern(breastMilkItemsFunc, formulaItemsFunc, otherItemsFunc);

			#endregion Set hourly pattern fields

			#region Set avg/med fields

			// Must follow the chart assignments above, because it dereferences their DailyItems
			// without null checks.
			RefreshAvgMedData(breastMilkItemsFunc, formulaItemsFunc, otherItemsFunc);

			#endregion Set avg/med fields

			// These getters are computed from the charts and have no setters, so bound views only
			// update when they are raised here explicitly.
			RaisePropertyChanged(() => IsAnyBreastMilk);
			RaisePropertyChanged(() => IsAnyFormula);
			RaisePropertyChanged(() => IsAnyOther);
			RaisePropertyChanged(() => IsMoreThanOneTypeRecorded);
			RaisePropertyChanged(() => IsAnyBottleFeeding);
		}

		/// <summary>
		/// Each figure passes values through CalcAvgOrMed and leaves out today, so a partly
		/// recorded current day does not lower the results.
		/// </summary>
		private void RefreshAvgMedData(Func<BottleFeedingContent, bool> breastMilkFeedingsFunc, Func<BottleFeedingContent, bool> formulaFeedingsFunc, Func<BottleFeedingContent, bool> otherFeedingsFunc)
		{
			// DateTime.Today is local midnight. Comparing OccurredDate.Date with it keeps only
			// feedings from earlier calendar days.
			var today = DateTime.Today;
			// Materialized once because it is enumerated four times below.
			var feedingsToProcess = ReportData.BottleFeedings.Where(a => a.OccurredDate.Date < today).ToList();

			// Amounts

			// Amount per bottle

			BreastMilkAmountPerBottle = CalcAvgOrMed(feedingsToProcess.SelectMany(a => a.ContentItems).Where(breastMilkFeedingsFunc).Select(a => NormalizeLiquidAmount(a.Amount, a.IsMetric)));

			// "Per bottle" values are taken per content item. A bottle with 60 of breast milk and
			// 30 of formula contributes 60 to the breast milk set, 30 to formula, and two separate
			// values, 60 and 30, to the total set.
			FormulaAmountPerBottle = CalcAvgOrMed(feedingsToProcess.SelectMany(a => a.ContentItems).Where(formulaFeedingsFunc).Select(a => NormalizeLiquidAmount(a.Amount, a.IsMetric)));

			OtherAmountPerBottle = CalcAvgOrMed(feedingsToProcess.SelectMany(a => a.ContentItems).Where(otherFeedingsFunc).Select(a => NormalizeLiquidAmount(a.Amount, a.IsMetric)));

			TotalAmountPerBottle = CalcAvgOrMed(feedingsToProcess.SelectMany(a => a.ContentItems).Select(a => NormalizeLiquidAmount(a.Amount, a.IsMetric)));

			// Amount per day

			// NOTE: This is kinda lazy and involves roundtripping the aggregration with data that's kinda duplicated elsewhere

			BreastMilkAmountPerDay = CalcAvgOrMed(BreastMilkDailyAmountChartItems.DailyItems.Where(c => c.Date < today).Select(c => c.Value));

			FormulaAmountPerDay = CalcAvgOrMed(FormulaDailyAmountChartItems.DailyItems.Where(c => c.Date < today).Select(c => c.Value));

			OtherAmountPerDay = CalcAvgOrMed(OtherDailyAmountChartItems.DailyItems.Where(c => c.Date < today).Select(c => c.Value));

			TotalAmountPerDay = CalcAvgOrMed(TotalDailyAmountChartItems.DailyItems.Where(c => c.Date < today).Select(c => c.Value));

			#region Counts

			// Count per day uses the count charts, so category figures count content items while
			// TotalCountPerDay counts feedings.
			BreastMilkCountPerDay = CalcAvgOrMed(BreastMilkDailyCountChartItems.DailyItems.Where(c => c.Date < today).Select(c => c.Value));

			FormulaCountPerDay = CalcAvgOrMed(FormulaDailyCountChartItems.DailyItems.Where(c => c.Date < today).Select(c => c.Value));

			OtherCountPerDay = CalcAvgOrMed(OtherDailyCountChartItems.DailyItems.Where(c => c.Date < today).Select(c => c.Value));

			TotalCountPerDay = CalcAvgOrMed(TotalDailyCountChartItems.DailyItems.Where(c => c.Date < today).Select(c => c.Value));

			#endregion Counts
		}

		/// <summary>
		/// Builds scatter-style points: each matching content item becomes one point at its
		/// feeding's date and minute of day. Unlike the averages, today's feedings are included.
		/// </summary>
		private void RefreshHourlyPattern(Func<BottleFeedingContent, bool> breastMilkItemsFunc, Func<BottleFeedingContent, bool> formulaItemsFunc, Func<BottleFeedingContent, bool> otherItemsFunc)
		{
			// ReportData.BottleFeedings is used directly here, not the range-bucketed generator
			// output.
			var feedings = ReportData.BottleFeedings;

			// The inner Select keeps only the parent feeding's OccurredDate, so a feeding with two
			// breast milk entries yields two identical points.
			BreastMilkHourlyPatternItems =
				feedings
				.SelectMany(a => a.ContentItems.Where(breastMilkItemsFunc).Select(c => new
				{
					a.OccurredDate
				}))
				.Select(feeding => new HourlyPatternChartItem
				{
					Date = feeding.OccurredDate.Date,
					StartTimeMinutes = (int)feeding.OccurredDate.TimeOfDay.TotalMinutes,
					Type = ChartItemTypeEnum.BottleFeedingBreastMilk
				})
					.ToList();

			FormulaHourlyPatternItems =
				feedings
				.SelectMany(a => a.ContentItems.Where(formulaItemsFunc).Select(c => new
				{
					a.OccurredDate
				}))
				.Select(feeding => new HourlyPatternChartItem
				{
					Date = feeding.OccurredDate.Date,
					StartTimeMinutes = (int)feeding.OccurredDate.TimeOfDay.TotalMinutes,
					Type = ChartItemTypeEnum.BottleFeedingFormula
				})
					.ToList();

			// Uses otherItemsFunc, so with no groups configured every content item appears here
			// and the breast milk and formula lists are empty.
			OtherHourlyPatternItems =
				feedings
				.SelectMany(a => a.ContentItems.Where(otherItemsFunc).Select(c => new
				{
					a.OccurredDate
				}))
				.Select(feeding => new HourlyPatternChartItem
				{
					Date = feeding.OccurredDate.Date,
					StartTimeMinutes = (int)feeding.OccurredDate.TimeOfDay.TotalMinutes,
					Type = ChartItemTypeEnum.BottleFeedingOther
				})
					.ToList();

			// Union drops elements that compare equal under HourlyPatternChartItem's equality,
			// keeping the first seen. The category lists must be assigned above before this runs.
			AllHourlyPatternItems =
				BreastMilkHourlyPatternItems
				.Union(FormulaHourlyPatternItems)
				.Union(OtherHourlyPatternItems)
					.ToList();
		}
	}
}
