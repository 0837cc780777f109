/*
 * Builds the crying statistics for a report. RefreshData passes the base class's RangeStart,
 * RangeEnd and ReportData to a DayWeekMonthChartItemGenerator for Crying records and produces
 * three chart sets: sessions per day, session length and total minutes per day. It then builds an
 * hourly-pattern list with one item per crying record. Each result is assigned through a setter
 * that raises a change notification, and IsAnySessions, which has no setter, is announced at the
 * end.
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

    /// <summary>
    /// The crying stat view model part.
    /// </summary>
    public class CryingStatViewModelPart : StatViewModelPartBase
    {
        #region Fields

        /// <summary>
        /// Session count per day. Only RefreshData assigns it, so it stays null until the first
        /// refresh.
        /// </summary>
        private DailyWeeklyMonthlyChartItems<ChartItem> _dailyCountChartItems;

        /// <summary>
        /// Per-day session length, where each day's value comes from CalcAvgOrMed over that day's
        /// sessions.
        /// </summary>
        private DailyWeeklyMonthlyChartItems<ChartItem> _sessionDurationChartItems;

        /// <summary>
        /// Total crying minutes per day.
        /// </summary>
        private DailyWeeklyMonthlyChartItems<ChartItem> _dailyDurationChartItems;

        /// <summary>
        /// One entry per crying record, replaced by a new list on each refresh.
        /// </summary>
        private List<HourlyPatternChartItem> _hourlyPatternSessions;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="navigationService">Navigation service</param>
        public CryingStatViewModelPart(INavigationService navigationService)
            : base(navigationService)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether there are any crying sessions in the report.
        /// </summary>
        public bool IsAnySessions
        {
            get
            {
                // Reads DailyCountChartItems, so it needs RefreshData to have run first, because
                // that property is null before then.
                return this.DailyCountChartItems.DailyItems.Any(c => c.Value > 0);
            }
        }

        /// <summary>
        /// Gets or sets the sessions per day charts.
        /// </summary>
        public DailyWeeklyMonthlyChartItems<ChartItem> DailyCountChartItems
        {
            get
            {
                return this._dailyCountChartItems;
            }

            set
            {
                // Assigning the same instance again raises no notification. A new instance with
                // equal contents still raises one.
                if (ReferenceEquals(value, this._dailyCountChartItems))
                {
                    return;
                }

                this._dailyCountChartItems = value;
                this.RaisePropertyChanged("DailyCountChartItems");
            }
        }

        /// <summary>
        /// Gets or sets the session duration charts.
        /// </summary>
        public DailyWeeklyMonthlyChartItems<ChartItem> SessionDurationChartItems
        {
            get
            {
                return this._sessionDurationChartItems;
            }

            set
            {
                if (ReferenceEquals(value, this._sessionDurationChartItems))
                {
                    return;
                }

                this._sessionDurationChartItems = value;
                this.RaisePropertyChanged("SessionDurationChartItems");
            }
        }

        /// <summary>
        /// Gets or sets the duration per day charts.
        /// </summary>
        public DailyWeeklyMonthlyChartItems<ChartItem> DailyDurationChartItems
        {
            get
            {
                return this._dailyDurationChartItems;
            }

            set
            {
                if (ReferenceEquals(value, this._dailyDurationChartItems))
                {
                    return;
                }

                this._dailyDurationChartItems = value;
                this.RaisePropertyChanged("DailyDurationChartItems");
            }
        }

        /// <summary>
        /// Gets or sets the day pattern items.
        /// </summary>
        public List<HourlyPatternChartItem> HourlyPatternSessions
        {
            get
            {
                return this._hourlyPatternSessions;
            }

            set
            {
                if (ReferenceEquals(value, this._hourlyPatternSessions))
                {
                    return;
                }

                this._hourlyPatternSessions = value;
                this.RaisePropertyChanged("HourlyPatternSessions");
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
            // The generator captures the range and data as they are now, so a later change to
            // either shows only after RefreshData runs again.
            var chartGenerator = new DayWeekMonthChartItemGenerator<Crying>(this.RangeStart, this.RangeEnd, this.ReportData);

            // The first lambda gives one day's value from that day's records, and the second
            // passes a group of chart item values to CalcAvgOrMed. For example, a day with
            // sessions of 10 and 25 minutes gives a count of 2.
            this.DailyCountChartItems = chartGenerator.GenerateDailyWeeklyMonthlyChartItems(
                dayData => dayData.Count(),
                chartItems => this.CalcAvgOrMed(chartItems.Select(d => d.Value)));

            // For the same day, the value is CalcAvgOrMed over 10 and 25.
            this.SessionDurationChartItems = chartGenerator.GenerateDailyWeeklyMonthlyChartItems(
                dayData => this.CalcAvgOrMed(dayData.Select(a => a.SessionLengthInMinutes)),
                chartItems => this.CalcAvgOrMed(chartItems.Select(d => d.Value)));

            // For the same day, the value is 10 + 25 = 35 minutes.
            this.DailyDurationChartItems = chartGenerator.GenerateDailyWeeklyMonthlyChartItems(
                dayData => dayData.Sum(a => a.SessionLengthInMinutes),
                chartItems => this.CalcAvgOrMed(chartItems.Select(d => d.Value)));

            this.RefreshHourlyPattern();

            // IsAnySessions is computed and has no setter, so bindings learn its new value only
            // from this notification. It is raised after DailyCountChartItems has been replaced.
            this.RaisePropertyChanged("IsAnySessions");

            // All the work above is synchronous, so an already completed task fulfils the
            // override.
            return Task.FromResult(true);
        }

        private void RefreshHourlyPattern()
        {
            // Takes every record in ReportData.Cryings and applies no RangeStart or RangeEnd
            // filter here. StartTimeMinutes counts minutes since midnight and the int cast
            // truncates, so 14:30:45 gives 870.75, which becomes 870.
            this.HourlyPatternSessions =
                this.ReportData.Cryings.Select(
                    a =>
                    new HourlyPatternChartItem
                    {
                        Date = a.OccurredDate.Date,
                        StartTimeMinutes = (int)a.OccurredDate.TimeOfDay.TotalMinutes,
                        TotalSessionLengthInMinutes = (double)a.SessionLengthInMinutes,
                        Type = ChartItemTypeEnum.Crying,
                    }).ToList();
        }

        #endregion
    }
}
