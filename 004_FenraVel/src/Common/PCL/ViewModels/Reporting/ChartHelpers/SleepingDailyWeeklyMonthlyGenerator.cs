/*
 * Decides which sleep sessions belong to each chart day by following the family's overnight sleep
 * setting. The base generator builds its daily values from these sessions, and its weekly and
 * monthly groups from those daily values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Setting.Reporting;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ChartHelpers
{
    public class SleepingDailyWeeklyMonthlyGenerator : DayWeekMonthChartItemGenerator<Sleeping>
    {
        private readonly FamilyReportCalcSettings _calcSettings;

        public SleepingDailyWeeklyMonthlyGenerator(DateTime rangeStart, DateTime rangeEnd, ReportData reportData, FamilyReportCalcSettings calcSettings)
            : base(rangeStart, rangeEnd, reportData)
        {
            _calcSettings = calcSettings;
        }

        protected override IEnumerable<Sleeping> GetDataForDate(DateTime d)
        {
            // With StartDayTotal a session counts on the day it began; with any other method it
            // counts on the day it ended. For example, a 22:00 Monday to 06:00 Tuesday sleep falls
            // on Tuesday.
            if (_calcSettings.CalculateOvernightSleepSessionMethod == CalculateOvernightSleepSessionMethodEnum.StartDayTotal)
            {
                return ReportData.Activities.OfType<Sleeping>().Where(s => s.OccurredDate.Date == d);
            }
            else
            {
                return ReportData.Activities.OfType<Sleeping>().Where(s => s.EndedAt.Date == d);
            }
        }
    }
}
