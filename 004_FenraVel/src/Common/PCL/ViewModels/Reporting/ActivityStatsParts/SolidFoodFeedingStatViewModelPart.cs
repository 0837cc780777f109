/*
 * Builds the solid-food feeding statistics for a report: per-day feeding counts and an hourly
 * pattern of when feedings happened. RefreshData, the override called through the base part,
 * creates a chart generator from RangeStart, RangeEnd and ReportData and assigns the count charts.
 * It then rebuilds the hourly pattern from ReportData and finally announces IsAnyFeedings. That
 * flag reads the freshly assigned daily counts, so it must only be raised after they are set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base;
using FenraVel.Common.PCL.ViewModels.Reporting.ChartHelpers;
using FenraVel.Contracts.Services.Navigation;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts
{
    public class SolidFoodFeedingStatViewModelPart : StatViewModelPartBase
    {
        private DailyWeeklyMonthlyChartItems<ChartItem> _dailyCountChartItems;
        private List<HourlyPatternChartItem> _HourlyPatternFeedings;

        public SolidFoodFeedingStatViewModelPart(INavigationService navigationService)
            : base(navigationService)
        {
        }

        /// <summary>
        /// True when at least one daily bucket has a positive count; it reads DailyCountChartItems,
        /// so it reflects the data only once RefreshData has assigned it.
        /// </summary>
        public bool IsAnyFeedings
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
                // Assigning the same value again returns early, so bound views get no redundant
                // change notification.
                if (value == _dailyCountChartItems)
                {
                    return;
                }
                _dailyCountChartItems = value;

                RaisePropertyChanged("DailyCountChartItems");
            }
        }

        public List<HourlyPatternChartItem> HourlyPatternFeedings
        {
            get
            {
                return _HourlyPatternFeedings;
            }
            set
            {
                if (value == _HourlyPatternFeedings)
                {
                    return;
                }
                _HourlyPatternFeedings = value;

                RaisePropertyChanged("HourlyPatternFeedings");
            }
        }

        protected override Task RefreshData()
        {
            var chartItemGenerator = new DayWeekMonthChartItemGenerator<global::FenraVel.Models.DailyActivity.SolidFoodFeeding>(RangeStart, RangeEnd, ReportData);

            // The first lambda turns one bucket's feedings into its value (the number of
            // feedings); the second reduces a sequence of chart items to one figure through
            // CalcAvgOrMed over their Value fields.
            DailyCountChartItems = chartItemGenerator.GenerateDailyWeeklyMonthlyChartItems(
                a => a.Count(),
                c => CalcAvgOrMed(c.Select(d => d.Value)));
            
            
            RefreshHourlyPattern();

            // Raised by hand because IsAnyFeedings has no setter of its own and depends on
            // DailyCountChartItems, which was just replaced.
            RaisePropertyChanged("IsAnyFeedings");

            // All work above is synchronous, so an already completed task is returned.
            return Task.FromResult(true);
        }

        private void RefreshHourlyPattern()
        {
            // One chart point per feeding in ReportData, with no range filter applied here;
            // StartTimeMinutes is minutes since midnight truncated to a whole number, e.g. a
            // feeding at 14:37:50 gives 14*60+37 = 877.
            HourlyPatternFeedings = ReportData.SolidFoodFeedings.Select(feeding => new HourlyPatternChartItem
                                                                                {
                                                                                    Date = feeding.OccurredDate.Date,
                                                                                    StartTimeMinutes = (int)feeding.OccurredDate.TimeOfDay.TotalMinutes,
                                                                                    Type = ChartItemTypeEnum.SolidFoodFeeding
                                                                                }).ToList();
        }
    }
}
