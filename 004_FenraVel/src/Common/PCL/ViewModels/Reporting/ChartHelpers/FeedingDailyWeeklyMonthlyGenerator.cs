/*
 * Supplies the shared day, week and month chart generator with each day's feeding records, so its
 * totals count bottle, breast and solid food feedings together and leave every other activity type
 * out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Models.DailyActivity;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ChartHelpers
{
    public class FeedingDailyWeeklyMonthlyGenerator : DayWeekMonthChartItemGenerator<IActivity>
    {
        public FeedingDailyWeeklyMonthlyGenerator(DateTime rangeStart, DateTime rangeEnd, ReportData reportData)
            : base(rangeStart, rangeEnd, reportData)
        {
        }

        protected override IEnumerable<IActivity> GetDataForDate(DateTime d)
        {
            // The date must have no time part, since it is compared with OccurredDate.Date; the
            // list is filtered once here and then scanned once per feeding type.
            var dataForDate = this.ReportData.Activities.Where(a => a.OccurredDate.Date == d).ToList();
            var output = new List<IActivity>();
            output.AddRange(dataForDate.OfType<BottleFeeding>());
            output.AddRange(dataForDate.OfType<BreastFeeding>());
            output.AddRange(dataForDate.OfType<SolidFoodFeeding>());

            return output;
        }
    }
}
