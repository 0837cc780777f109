/*
 * Builds the diaper change statistics for a report. RefreshData passes the base class's
 * RangeStart, RangeEnd and ReportData to a DayWeekMonthChartItemGenerator for DiaperChange records
 * to build wet, dirty and total count charts. It then splits ReportData.DiaperChanges into three
 * hourly-pattern lists by type and by the open-air accident flag. The count charts and the pattern
 * lists use different rules for what counts as wet or dirty, so changing one rule does not change
 * the other. Every result goes through a notifying setter, and IsAnyDiaperChanges, which has no
 * setter, is announced at the end.
 */
namespace FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base;
    using FenraVel.Common.PCL.ViewModels.Reporting.ChartHelpers;
    using FenraVel.Contracts.Services.Navigation;
    using FenraVel.Models.DailyActivity;
    using FenraVel.Models.Enums;

    /// <summary>
    /// The diaper change stat view model part.
    /// </summary>
    public class DiaperChangeStatViewModelPart : StatViewModelPartBase
    {
        #region Fields

        /// <summary>
        /// Wet count per day. Like the other chart fields, it is null until RefreshData first runs.
        /// </summary>
        private DailyWeeklyMonthlyChartItems<ChartItem> _wetDailyCountChartItems;

        private DailyWeeklyMonthlyChartItems<ChartItem> _dirtyDailyCountChartItems;

        /// <summary>
        /// Count per day of every change except a plain dry one. IsAnyDiaperChanges reads it.
        /// </summary>
        private DailyWeeklyMonthlyChartItems<ChartItem> _totalDailyCountChartItems;

        /// <summary>
        /// Wet pattern entries, taken from Wet records and from Dry records flagged as open-air
        /// accidents.
        /// </summary>
        private List<HourlyPatternChartItem> _wetChangeHourlyPatternItems;

        private List<HourlyPatternChartItem> _dirtyChangeHourlyPatternItems;

        /// <summary>
        /// Entries for WetAndDirty records and for Dirty records flagged as open-air accidents.
        /// </summary>
        private List<HourlyPatternChartItem> _wetAndDirtyChangeHourlyPatternItems;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="navigationService">Navigation service</param>
        public DiaperChangeStatViewModelPart(INavigationService navigationService)
            : base(navigationService)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether there are any diaper changes in the report.
        /// </summary>
        public bool IsAnyDiaperChanges
        {
            get
            {
                // Reads TotalDailyCountChartItems, so it needs RefreshData to have assigned that
                // property first.
                return this.TotalDailyCountChartItems.DailyItems.Any(c => c.Value > 0);
            }
        }

        /// <summary>
        /// Gets or sets the wet changes per day charts.
        /// </summary>
        public DailyWeeklyMonthlyChartItems<ChartItem> WetDailyCountChartItems
        {
            get
            {
                return this._wetDailyCountChartItems;
            }

            set
            {
                // Reassigning the same instance is ignored. Any other instance raises the
                // notification.
                if (ReferenceEquals(value, this._wetDailyCountChartItems))
                {
                    return;
                }

                this._wetDailyCountChartItems = value;
                this.RaisePropertyChanged("WetDailyCountChartItems");
            }
        }

        /// <summary>
        /// Gets or sets the dirty changes per day charts.
        /// </summary>
        public DailyWeeklyMonthlyChartItems<ChartItem> DirtyDailyCountChartItems
        {
            get
            {
                return this._dirtyDailyCountChartItems;
            }

            set
            {
                if (ReferenceEquals(value, this._dirtyDailyCountChartItems))
                {
                    return;
                }

                this._dirtyDailyCountChartItems = value;
                this.RaisePropertyChanged("DirtyDailyCountChartItems");
            }
        }

        /// <summary>
        /// Gets or sets the total changes per day charts.
        /// </summary>
        public DailyWeeklyMonthlyChartItems<ChartItem> TotalDailyCountChartItems
        {
            get
            {
                return this._totalDailyCountChartItems;
            }

            set
            {
                if (ReferenceEquals(value, this._totalDailyCountChartItems))
                {
                    return;
                }

                this._totalDailyCountChartItems = value;
                this.RaisePropertyChanged("TotalDailyCountChartItems");
            }
        }

        /// <summary>
        /// Gets or sets the day pattern items.
        /// </summary>
        public List<HourlyPatternChartItem> WetChangeHourlyPatternItems
        {
            get
            {
                return this._wetChangeHourlyPatternItems;
            }

            set
            {
                if (ReferenceEquals(value, this._wetChangeHourlyPatternItems))
                {
                    return;
                }

                this._wetChangeHourlyPatternItems = value;
                this.RaisePropertyChanged("WetChangeHourlyPatternItems");
            }
        }

        /// <summary>
        /// Gets or sets the day pattern items.
        /// </summary>
        public List<HourlyPatternChartItem> DirtyChangeHourlyPatternItems
        {
            get
            {
                return this._dirtyChangeHourlyPatternItems;
            }

            set
            {
                if (ReferenceEquals(value, this._dirtyChangeHourlyPatternItems))
                {
                    return;
                }

                this._dirtyChangeHourlyPatternItems = value;
                this.RaisePropertyChanged("DirtyChangeHourlyPatternItems");
            }
        }

        /// <summary>
        /// Gets or sets the day pattern items.
        /// </summary>
        public List<HourlyPatternChartItem> WetAndDirtyChangeHourlyPatternItems
        {
            get
            {
                return this._wetAndDirtyChangeHourlyPatternItems;
            }

            set
            {
                if (ReferenceEquals(value, this._wetAndDirtyChangeHourlyPatternItems))
                {
                    return;
                }

                this._wetAndDirtyChangeHourlyPatternItems = value;
                this.RaisePropertyChanged("WetAndDirtyChangeHourlyPatternItems");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Refresh data.
        /// </summary>
        /// <returns>Task.</returns>
        protected override Task RefreshData()
        {
            // Built from the current range and data on each refresh.
            var chartGenerator = new DayWeekMonthChartItemGenerator<DiaperChange>(this.RangeStart, this.RangeEnd, this.ReportData);

            // Counts Wet and WetAndDirty records, then adds every open-air accident as a separate
            // count. For example, a day with one Wet, one WetAndDirty and one Dry accident gives 2
            // + 1 = 3.
            this.WetDailyCountChartItems = chartGenerator.GenerateDailyWeeklyMonthlyChartItems(
                dayData =>
                dayData.Count(d => d.Type == DiaperChangeTypeEnum.Wet || d.Type == DiaperChangeTypeEnum.WetAndDirty)
                + dayData.Count(d => d.IsOpenAirAccident),
                chartItems => this.CalcAvgOrMed(chartItems.Select(d => d.Value)));

            // Counts Dirty and WetAndDirty records and ignores the accident flag. For example, a
            // day with Dirty, WetAndDirty and Wet gives 2.
            this.DirtyDailyCountChartItems = chartGenerator.GenerateDailyWeeklyMonthlyChartItems(
                dayData =>
                dayData.Count(d => d.Type == DiaperChangeTypeEnum.Dirty || d.Type == DiaperChangeTypeEnum.WetAndDirty),
                chartItems => this.CalcAvgOrMed(chartItems.Select(d => d.Value)));

            // Counts every record whose type is not Dry, plus Dry records flagged as accidents.
            // For example, a day with Wet, Dry and a Dry accident gives 2.
            this.TotalDailyCountChartItems = chartGenerator.GenerateDailyWeeklyMonthlyChartItems(
                dayData =>
                dayData.Count(d => (d.Type != DiaperChangeTypeEnum.Dry || d.IsOpenAirAccident)),
                chartItems => this.CalcAvgOrMed(chartItems.Select(d => d.Value)));

            // Builds the pattern lists from ReportData directly, independent of the charts above.
            this.RefreshHourlyPattern();

            // IsAnyDiaperChanges has no setter, so it is announced here, after
            // TotalDailyCountChartItems has been replaced.
            this.RaisePropertyChanged("IsAnyDiaperChanges");

            return Task.FromResult(true);
        }

        private void RefreshHourlyPattern()
        {
            // WetAndDirty records are left out of this set and go to the third list. The accident
            // flag only matters here for Dry records.
            var wetDiapers =
                this.ReportData.DiaperChanges.Where(
                    a =>
                    a.Type == DiaperChangeTypeEnum.Wet
                    || (a.Type == DiaperChangeTypeEnum.Dry && a.IsOpenAirAccident));

            // No session length is set on these items. StartTimeMinutes is minutes since midnight
            // truncated to int, so 07:15 gives 435.
            this.WetChangeHourlyPatternItems =
                wetDiapers.Select(
                    diaper =>
                    new HourlyPatternChartItem
                    {
                        Date = diaper.OccurredDate.Date,
                        StartTimeMinutes = (int)diaper.OccurredDate.TimeOfDay.TotalMinutes,
                        Type = ChartItemTypeEnum.DiaperChangeWet,
                    }).ToList();

            // Matches only the Dirty type, whatever the accident flag. A Dirty accident therefore
            // also appears in the wet-and-dirty list below.
            var dirtyDiapers = this.ReportData.DiaperChanges.Where(a => a.Type == DiaperChangeTypeEnum.Dirty);

            this.DirtyChangeHourlyPatternItems =
                dirtyDiapers.Select(
                    diaper =>
                    new HourlyPatternChartItem
                    {
                        Date = diaper.OccurredDate.Date,
                        StartTimeMinutes = (int)diaper.OccurredDate.TimeOfDay.TotalMinutes,
                        Type = ChartItemTypeEnum.DiaperChangeDirty,
                    }).ToList();

            // Takes WetAndDirty records, plus Dirty records flagged as open-air accidents.
            var wetAndDirtyDiapers =
                this.ReportData.DiaperChanges.Where(
                    a =>
                    a.Type == DiaperChangeTypeEnum.WetAndDirty
                    || (a.Type == DiaperChangeTypeEnum.Dirty && a.IsOpenAirAccident));

            // These items carry the same DiaperChangeDirty type as the dirty list, so the type
            // alone does not tell the two lists apart.
            this.WetAndDirtyChangeHourlyPatternItems =
                wetAndDirtyDiapers.Select(
                    diaper =>
                    new HourlyPatternChartItem
                    {
                        Date = diaper.OccurredDate.Date,
                        StartTimeMinutes = (int)diaper.OccurredDate.TimeOfDay.TotalMinutes,
                        Type = ChartItemTypeEnum.DiaperChangeDirty,
                    }).ToList();
        }

        #endregion
    }
}
