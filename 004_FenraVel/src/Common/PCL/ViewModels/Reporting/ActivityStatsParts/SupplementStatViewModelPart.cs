/*
 * Builds the supplement statistics for a report: a flag for whether any supplements exist and an
 * hourly pattern of when each was taken. Unlike the other parts it builds no daily charts.
 * RefreshData announces the flag and then replaces the pattern list from ReportData.Supplements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base;
using FenraVel.Contracts.Services.Navigation;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts
{
    public class SupplementStatViewModelPart : StatViewModelPartBase
    {
        private List<HourlyPatternChartItem> _hourlyPatternSessions;

        public SupplementStatViewModelPart(INavigationService navigationService)
            : base(navigationService)
        {
        }

        /// <summary>
        /// Reads ReportData directly rather than any chart items, so it does not depend on the
        /// order of steps in RefreshData.
        /// </summary>
        public bool IsAnySupplements
        {
            get
            {
                return ReportData.Supplements.Any();
            }
        }

        public List<HourlyPatternChartItem> HourlyPatternSessions
        {
            get
            {
                return _hourlyPatternSessions;
            }
            set
            {
                // Re-assigning the same list skips the change notification.
                if (value == _hourlyPatternSessions)
                {
                    return;
                }
                _hourlyPatternSessions = value;

                RaisePropertyChanged("HourlyPatternSessions");
            }
        }

        protected override Task RefreshData()
        {
            RaisePropertyChanged("IsAnySupplements");

            RefreshHourlyPattern();

            return Task.FromResult(true);
        }

        private void RefreshHourlyPattern()
        {
            // Maps each supplement to a point keyed by its calendar date and truncated minutes
            // since midnight, e.g. 08:15 becomes 495.
            HourlyPatternSessions = ReportData.Supplements.Select(a => new HourlyPatternChartItem
                                                                           {
                                                                               Date = a.OccurredDate.Date,
                                                                               StartTimeMinutes = (int)a.OccurredDate.TimeOfDay.TotalMinutes,
                                                                               Type = ChartItemTypeEnum.Supplement
                                                                           }).ToList();
        }
    }
}
