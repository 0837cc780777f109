/*
 * Builds the tummy-time statistics for a report: daily session counts, daily total minutes, and an
 * hourly pattern that also carries each session's length. RefreshData uses one chart generator
 * over RangeStart, RangeEnd and ReportData for both daily chart sets, then rebuilds the hourly
 * pattern from ReportData.TummyTimes. IsAnySessions is announced last because it reads the daily
 * counts assigned earlier in the same call. Both daily sets share the same reducer, so their
 * summary figures are computed the same way.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base;
using FenraVel.Common.PCL.ViewModels.Reporting.ChartHelpers;
using FenraVel.Contracts.Services.Navigation;


namespace FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts
{
    public class TummyTimeStatViewModelPart : StatViewModelPartBase
    {
        private DailyWeeklyMonthlyChartItems<ChartItem> _dailyCountChartItems;
        private DailyWeeklyMonthlyChartItems<ChartItem> _dailyAmountChartItems;
        private List<HourlyPatternChartItem> _HourlyPatternSessions;

        public TummyTimeStatViewModelPart(INavigationService navigationService)
            : base(navigationService)
        {
        }

        /// <summary>
        /// Based on the count chart only; a day with sessions always has a count above zero, so
        /// this is true exactly when some bucket holds a session.
        /// </summary>
        public bool IsAnySessions
        {
            get
            {
                return DailyCountChartItems.DailyItems.Any(c => c.Value > 0);
            }
        }

        public DailyWeeklyMonthlyChartItems<ChartItem> DailyCountChartItems
        {
            get
            {
                return _dailyCountChartItems;
            }
            set
            {
                if (value == _dailyCountChartItems)
                {
                    return;
                }
                _dailyCountChartItems = value;

                RaisePropertyChanged("DailyCountChartItems");
            }
        }

        public DailyWeeklyMonthlyChartItems<ChartItem> DailyAmountChartItems
        {
            get
            {
                return _dailyAmountChartItems;
            }
            set
            {
                // Same-value assignment returns early and raises nothing.
                if (value == _dailyAmountChartItems)
                {
                    return;
                }
                _dailyAmountChartItems = value;

                RaisePropertyChanged("DailyAmountChartItems");
            }
        }

        public List<HourlyPatternChartItem> HourlyPatternSessions
        {
            get
            {
                return _HourlyPatternSessions;
            }
            set
            {
                if (value == _HourlyPatternSessions)
                {
                    return;
                }
                _HourlyPatternSessions = value;

                RaisePropertyChanged("HourlyPatternSessions");
            }
        }

        protected override Task RefreshData()
        {
            var chartItemGenerator = new DayWeekMonthChartItemGenerator<global::FenraVel.Models.DailyActivity.TummyTime>(RangeStart, RangeEnd, ReportData);

            // Per bucket the value is the number of sessions; the second lambda reduces chart
            // items to one figure through CalcAvgOrMed.
            DailyCountChartItems = chartItemGenerator.GenerateDailyWeeklyMonthlyChartItems(
                a => a.Count(),
                c => CalcAvgOrMed(c.Select(d => d.Value)));

            // Same generator and reducer, but each bucket's value is the summed
            // SessionLengthInMinutes, e.g. sessions of 10 and 15 minutes on one day give 25.
            DailyAmountChartItems = chartItemGenerator.GenerateDailyWeeklyMonthlyChartItems(
                a => a.Sum(b => b.SessionLengthInMinutes),
                c => CalcAvgOrMed(c.Select(d => d.Value)));

            RefreshHourlyPattern();

            // Must follow the assignment of DailyCountChartItems, since the getter reads it.
            RaisePropertyChanged("IsAnySessions");
            
            return Task.FromResult(true);
        }

        private void RefreshHourlyPattern()
        {
            // Each session becomes one point with its date, start minute and length cast to
            // double, e.g. a 15-minute session at 09:05 gives StartTimeMinutes 545 and
            // TotalSessionLengthInMinutes 15.0.
            HourlyPatternSessions = ReportData.TummyTimes.Select(a => new HourlyPatternChartItem
                                                                          {
                                                                              Date = a.OccurredDate.Date,
                                                                              StartTimeMinutes = (int)a.OccurredDate.TimeOfDay.TotalMinutes,
                                                                              TotalSessionLengthInMinutes = (double)a.SessionLengthInMinutes,
                                                                              Type = ChartItemTypeEnum.TummyTime
                                                                          }).ToList();
        }
    }
}
