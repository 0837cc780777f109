/*
 * Builds the pumping section of an activity report from the report's pumping and bottle-feeding
 * records. RefreshData drives the work. It sets the axis label, then runs one chart generator over
 * the shared range and report data for each amount, count and minutes series, per side and in
 * total. It then awaits a separate pass over bottle feedings to chart breast-milk amounts and
 * builds per-session points for the hour-of-day pattern charts. Setters raise a change
 * notification only when the value changes, and the two derived flags are announced last, after
 * every series they read has been replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.PCL.Models;
using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base;
using FenraVel.Common.PCL.ViewModels.Reporting.ChartHelpers;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Resx.Reporting;
using FenraVel.Models;
using FenraVel.Models.DailyActivity;
using FenraVel.Resx.Settings.Reporting;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts
{
    /// <summary>
    /// This class is the individual report part for a set of Pumping statistics
    /// </summary>
    public class PumpingStatViewModelPart : StatViewModelPartBase
    {
        /// <summary>
        /// Used only by CalculateBreastMilkBottleFeedings, to look up which bottle contents are
        /// reported in the breast-milk group.
        /// </summary>
        private readonly IFamilySettingsStore _familySettingsStore;
        private string _totalAmountAxisLabel;
        /// <summary>
        /// Each series field is replaced wholesale on every refresh and stays null until
        /// RefreshData first runs.
        /// </summary>
        private DailyWeeklyMonthlyChartItems<ChartItem> _leftDailyAmountChartItems;
        private DailyWeeklyMonthlyChartItems<ChartItem> _rightDailyAmountChartItems;
        private DailyWeeklyMonthlyChartItems<ChartItem> _totalDailyAmountChartItems;
        private DailyWeeklyMonthlyChartItems<ChartItem> _breastMilkDailyAmountChartItems;
        private DailyWeeklyMonthlyChartItems<ChartItem> _leftDailyCountChartItems;
        private DailyWeeklyMonthlyChartItems<ChartItem> _rightDailyCountChartItems;
        private DailyWeeklyMonthlyChartItems<ChartItem> _totalDailyCountChartItems;
        private DailyWeeklyMonthlyChartItems<ChartItem> _leftDailyMinsChartItems;
        private DailyWeeklyMonthlyChartItems<ChartItem> _rightDailyMinsChartItems;
        private DailyWeeklyMonthlyChartItems<ChartItem> _totalDailyMinsChartItems;

        /// <summary>
        /// Pattern lists hold one item per pumping session rather than per day, so the chart can
        /// place each session at its time of day.
        /// </summary>
        private List<HourlyPatternChartItem> _leftDailyPatternItems;
        private List<HourlyPatternChartItem> _rightDailyPatternItems;
        private List<HourlyPatternChartItem> _doubleSideDailyPatternItems;
        private List<HourlyPatternChartItem> _overallDailyPatternItems;

        public PumpingStatViewModelPart(INavigationService navigationService,
            IFamilySettingsStore familySettingsStore) : base(navigationService)
        {
            _familySettingsStore = familySettingsStore;
        }

        #region Properties

        public string TotalAmountAxisLabel
        {
            get { return _totalAmountAxisLabel; }
            set
            {
                // Strings compare by value, so assigning identical label text raises no
                // notification.
                if (value == _totalAmountAxisLabel) return;
                _totalAmountAxisLabel = value;
                RaisePropertyChanged(() => TotalAmountAxisLabel);
            }
        }

        /// <summary>
        /// Reads the breast-milk series set during refresh, so it can only be evaluated after
        /// RefreshData has run. It is true when at least one daily value is above zero. It has no
        /// setter, so RefreshData raises its notification.
        /// </summary>
        public bool IsAnyBreastMilk
        {
            get { return BreastMilkDailyAmountChartItems.DailyItems.Any(c => c.Value > 0); }
        }

        /// <summary>
        /// Based on total amount, not on counts, so days whose sessions were logged with minutes
        /// only and zero amount do not make this true.
        /// </summary>
        public bool IsAnySessions
        {
            get { return TotalDailyAmountChartItems.DailyItems.Any(c => c.Value > 0); }
        }


        public DailyWeeklyMonthlyChartItems<ChartItem> LeftDailyAmountChartItems
        {
            get { return _leftDailyAmountChartItems; }
            set
            {
                // Compares by reference, so every newly generated object raises a notification
                // even when its contents match the old one.
                if (ReferenceEquals(value, _leftDailyAmountChartItems)) return;
                _leftDailyAmountChartItems = value;
                RaisePropertyChanged(() => LeftDailyAmountChartItems);
            }
        }

        public DailyWeeklyMonthlyChartItems<ChartItem> RightDailyAmountChartItems
        {
            get { return _rightDailyAmountChartItems; }
            set
            {
                if (ReferenceEquals(value, _rightDailyAmountChartItems)) return;
                _rightDailyAmountChartItems = value;
                RaisePropertyChanged(() => RightDailyAmountChartItems);
            }
        }

        public DailyWeeklyMonthlyChartItems<ChartItem> TotalDailyAmountChartItems
        {
            get { return _totalDailyAmountChartItems; }
            set
            {
                if (ReferenceEquals(value, _totalDailyAmountChartItems)) return;
                _totalDailyAmountChartItems = value;
                RaisePropertyChanged(() => TotalDailyAmountChartItems);
            }
        }



        public DailyWeeklyMonthlyChartItems<ChartItem> BreastMilkDailyAmountChartItems
        {
            get { return _breastMilkDailyAmountChartItems; }
            set
            {
                if (ReferenceEquals(value, _breastMilkDailyAmountChartItems)) return;
                _breastMilkDailyAmountChartItems = value;
                RaisePropertyChanged(() => BreastMilkDailyAmountChartItems);
            }
        }



        public DailyWeeklyMonthlyChartItems<ChartItem> LeftDailyCountChartItems
        {
            get { return _leftDailyCountChartItems; }
            set
            {
                if (ReferenceEquals(value, _leftDailyCountChartItems)) return;
                _leftDailyCountChartItems = value;
                RaisePropertyChanged(() => LeftDailyCountChartItems);
            }
        }

        public DailyWeeklyMonthlyChartItems<ChartItem> RightDailyCountChartItems
        {
            get { return _rightDailyCountChartItems; }
            set
            {
                if (ReferenceEquals(value, _rightDailyCountChartItems)) return;
                _rightDailyCountChartItems = value;
                RaisePropertyChanged(() => RightDailyCountChartItems);
            }
        }

        public DailyWeeklyMonthlyChartItems<ChartItem> TotalDailyCountChartItems
        {
            get { return _totalDailyCountChartItems; }
            set
            {
                if (ReferenceEquals(value, _totalDailyCountChartItems)) return;
                _totalDailyCountChartItems = value;
                RaisePropertyChanged(() => TotalDailyCountChartItems);
            }
        }


        public DailyWeeklyMonthlyChartItems<ChartItem> LeftDailyMinsChartItems
        {
            get { return _leftDailyMinsChartItems; }
            set
            {
                if (ReferenceEquals(value, _leftDailyMinsChartItems)) return;
                _leftDailyMinsChartItems = value;
                RaisePropertyChanged(() => LeftDailyMinsChartItems);
            }
        }

        public DailyWeeklyMonthlyChartItems<ChartItem> RightDailyMinsChartItems
        {
            get { return _rightDailyMinsChartItems; }
            set
            {
                if (ReferenceEquals(value, _rightDailyMinsChartItems)) return;
                _rightDailyMinsChartItems = value;
                RaisePropertyChanged(() => RightDailyMinsChartItems);
            }
        }

        public DailyWeeklyMonthlyChartItems<ChartItem> TotalDailyMinsChartItems
        {
            get { return _totalDailyMinsChartItems; }
            set
            {
                if (ReferenceEquals(value, _totalDailyMinsChartItems)) return;
                _totalDailyMinsChartItems = value;
                RaisePropertyChanged(() => TotalDailyMinsChartItems);
            }
        }

        public List<HourlyPatternChartItem> LeftDailyPatternItems
        {
            get { return _leftDailyPatternItems; }
            set
            {
                // List<T> does not override Equals, so this is a reference comparison like the
                // chart-item setters; a freshly built list always notifies.
                if (Equals(value, _leftDailyPatternItems)) return;
                _leftDailyPatternItems = value;
                RaisePropertyChanged(() => LeftDailyPatternItems);
            }
        }

        public List<HourlyPatternChartItem> RightDailyPatternItems
        {
            get { return _rightDailyPatternItems; }
            set
            {
                if (Equals(value, _rightDailyPatternItems)) return;
                _rightDailyPatternItems = value;
                RaisePropertyChanged(() => RightDailyPatternItems);
            }
        }

        public List<HourlyPatternChartItem> DoubleSideDailyPatternItems
        {
            get { return _doubleSideDailyPatternItems; }
            set
            {
                if (Equals(value, _doubleSideDailyPatternItems)) return;
                _doubleSideDailyPatternItems = value;
                RaisePropertyChanged(() => DoubleSideDailyPatternItems);
            }
        }

        public List<HourlyPatternChartItem> OverallDailyPatternItems
        {
            get { return _overallDailyPatternItems; }
            set
            {
                if (Equals(value, _overallDailyPatternItems)) return;
                _overallDailyPatternItems = value;
                RaisePropertyChanged(() => OverallDailyPatternItems);
            }
        }

        #endregion


        /// <summary>
        /// Every series is recomputed from RangeStart, RangeEnd and ReportData on each call. The
        /// steps are ordered so that the flags raised at the end see the new series.
        /// </summary>
        protected override async Task RefreshData()
        {
            // Labels
            TotalAmountAxisLabel = String.Format(Locale_ActivityStats.Pumping_AxisLabel_FormattedTotalAmount, MeasurementScale);

            // One generator is shared by all pumping series. Each call supplies a per-day
            // aggregate over that day's records and a second function that combines a group of
            // generated item values through CalcAvgOrMed.
            var generator = new DayWeekMonthChartItemGenerator<global::FenraVel.Models.DailyActivity.Pumping>(RangeStart, RangeEnd, ReportData);
            // Only positive left amounts are kept, and each record goes through
            // NormalizeLiquidAmount with its own IsMetric flag before summing. Example: left
            // amounts 60 and 0 on one day give the normalized value of 60; the 0 record is
            // ignored.
            LeftDailyAmountChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(d => d.Where(a => a.LeftAmount > 0).Sum(a => NormalizeLiquidAmount(a.LeftAmount, a.IsMetric)),
                c => CalcAvgOrMed(c.Select(d => d.Value)));


            RightDailyAmountChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(d => d.Where(a => a.RightAmount > 0).Sum(a => NormalizeLiquidAmount(a.RightAmount, a.IsMetric)),
                c => CalcAvgOrMed(c.Select(d => d.Value)));


            // Unlike the side series, the total sums TotalAmount for every record without a
            // positive filter.
            TotalDailyAmountChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(d => d.Sum(a => NormalizeLiquidAmount(a.TotalAmount, a.IsMetric)),
                c => CalcAvgOrMed(c.Select(d => d.Value)));

            // Awaited here so the breast-milk series is in place before IsAnyBreastMilk is raised
            // at the end of this method.
            await CalculateBreastMilkBottleFeedings();


            // A record counts as a left session when it has either a positive left amount or
            // positive left minutes. Example: LeftAmount 0 with LeftSessionLengthInMinutes 10
            // still counts as 1.
            LeftDailyCountChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(d => d.Count(a => a.LeftAmount > 0 || a.LeftSessionLengthInMinutes > 0),
                c => CalcAvgOrMed(c.Select(d => d.Value)));

            RightDailyCountChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(d => d.Count(a => a.RightAmount > 0 || a.RightSessionLengthInMinutes > 0),
                c => CalcAvgOrMed(c.Select(d => d.Value)));

            // Counts every pumping record of the day regardless of its values, so a record with
            // all zeros adds 1 here but may add nothing to the side counts.
            TotalDailyCountChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(d => d.Count(),
                c => CalcAvgOrMed(c.Select(d => d.Value)));


            // Minutes series sum only positive durations per side; the total series uses
            // TotalSessionLengthInMinutes the same way.
            LeftDailyMinsChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(d => d.Where(a => a.LeftSessionLengthInMinutes > 0).Sum(a => a.LeftSessionLengthInMinutes),
                c => CalcAvgOrMed(c.Select(d => d.Value)));

            RightDailyMinsChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(d => d.Where(a => a.RightSessionLengthInMinutes > 0).Sum(a => a.RightSessionLengthInMinutes),
                c => CalcAvgOrMed(c.Select(d => d.Value)));

            TotalDailyMinsChartItems = generator.GenerateDailyWeeklyMonthlyChartItems(d => d.Where(a => a.TotalSessionLengthInMinutes > 0).Sum(a => a.TotalSessionLengthInMinutes),
                c => CalcAvgOrMed(c.Select(d => d.Value)));


            // Hourly patterns
            RefreshHourlyPattern();

            // The two flags are computed properties with no setters, so their change must be
            // announced manually once the series they read are replaced.
            RaisePropertyChanged(() => IsAnyBreastMilk);
            RaisePropertyChanged(() => IsAnySessions);
        }

        /// <summary>
        /// Charts the daily amount of bottle-fed breast milk over the same range as the pumping
        /// series, using the bottle feedings in the report data.
        /// </summary>
        private async Task CalculateBreastMilkBottleFeedings()
        {
            var bottleGenerator = new DayWeekMonthChartItemGenerator<global::FenraVel.Models.DailyActivity.BottleFeeding>(RangeStart, RangeEnd, ReportData);

            var applicationSettings = Services.GlobalSettings.AppSettings;
            // Settings are fetched on every refresh, so changes to the reporting groups take
            // effect on the next RefreshData.
            var referenceDataReportSettings = await _familySettingsStore.GetReferenceDataReportSettingsForType(applicationSettings, ReferenceDataTypeEnum.BottleContents);
            var groups = referenceDataReportSettings.Groups;
            // The group is found by its localized name. If no group matches, an empty collection
            // is used, so no content matches and every daily value is zero.
            var breastMilkItems = groups.FirstOrDefault(g => g.GroupName == Locale_ReferenceDataReportingGroups.BottleFeeding_Group_BreastMilk)?.Items ?? new System.Collections.ObjectModel.ObservableCollection<string>();
            // Matches a content item when its Contents string equals one of the group's item
            // strings exactly.
            Func<BottleFeedingContent, bool> breastMilkItemsFunc = a => breastMilkItems.Any(b => b == a.Contents);

            // Flattens all content items of the day's bottle feedings, keeps the breast-milk ones,
            // and sums their normalized amounts.
            BreastMilkDailyAmountChartItems = bottleGenerator.GenerateDailyWeeklyMonthlyChartItems(d => d.SelectMany(a => a.ContentItems).Where(breastMilkItemsFunc).Sum(a => NormalizeLiquidAmount(a.Amount, a.IsMetric)),
                c => CalcAvgOrMed(c.Select(d => d.Value)));
        }

        /// <summary>
        /// Builds pattern items straight from ReportData.Pumpings rather than through the
        /// day/week/month generator. It splits sessions into left-only, right-only and both-sides
        /// lists, plus one overall list.
        /// </summary>
        private void RefreshHourlyPattern()
        {
            // Left-only requires a positive left amount and a right amount of exactly zero. A
            // session with both amounts zero falls into none of the three side lists and appears
            // only in the overall list.
            var sessionsWithLeftOnly = ReportData.Pumpings.Where(a => a.LeftAmount > 0 && a.RightAmount == 0);
            // StartTimeMinutes is minutes since midnight, truncated. Example: a session at
            // 14:30:45 gives 870.
            LeftDailyPatternItems = sessionsWithLeftOnly.Select(session => new HourlyPatternChartItem
            {
                Date = session.OccurredDate.Date,
                StartTimeMinutes = (int)session.OccurredDate.TimeOfDay.TotalMinutes,
                Type = ChartItemTypeEnum.PumpingLeftOnly,
                Amount = NormalizeLiquidAmount(session.LeftAmount, session.IsMetric),
                Label = Locale_ActivityStats.Pumping_SeriesLabel_Left
            }).ToList();

            var sessionsWithRightOnly = ReportData.Pumpings.Where(a => a.RightAmount > 0 && a.LeftAmount == 0);
            RightDailyPatternItems = sessionsWithRightOnly.Select(session => new HourlyPatternChartItem
            {
                Date = session.OccurredDate.Date,
                StartTimeMinutes = (int)session.OccurredDate.TimeOfDay.TotalMinutes,
                Type = ChartItemTypeEnum.PumpingRightOnly,
                Amount = NormalizeLiquidAmount(session.RightAmount, session.IsMetric),
                Label = Locale_ActivityStats.Pumping_SeriesLabel_Right
            }).ToList();

            // Double-side items plot TotalAmount rather than either side's amount, since both
            // sides contributed.
            var sessionsWithBothSides = ReportData.Pumpings.Where(a => a.RightAmount > 0 && a.LeftAmount > 0);
            DoubleSideDailyPatternItems = sessionsWithBothSides.Select(session => new HourlyPatternChartItem
            {
                Date = session.OccurredDate.Date,
                StartTimeMinutes = (int)session.OccurredDate.TimeOfDay.TotalMinutes,
                Type = ChartItemTypeEnum.PumpingDoubleSide,
                Amount = NormalizeLiquidAmount(session.TotalAmount, session.IsMetric),
                Label = Locale_ActivityStats.Pumping_SeriesLabel_DoubleSide
            }).ToList();

            // Overall includes every pumping session, zero amounts included, and sets no Label,
            // unlike the three side lists.
            OverallDailyPatternItems = ReportData.Pumpings.Select(session => new HourlyPatternChartItem
            {
                Date = session.OccurredDate.Date,
                StartTimeMinutes = (int)session.OccurredDate.TimeOfDay.TotalMinutes,
                Type = ChartItemTypeEnum.PumpingOverall,
                Amount = NormalizeLiquidAmount(session.TotalAmount, session.IsMetric)
            }).ToList();
        }
    }
}
