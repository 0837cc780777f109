/*
 * Extends the report data with its daily averages or medians, the reasons recorded for night sleep
 * interruptions, and three tummy-time yes/no flags.
 */
using System.Collections.Generic;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;

namespace FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport
{
    public class PediatricianReportData : ReportData
    {
        public ReportDailyAverageOrMedianData DailyAverageOrMedianData { get; set; }

        public List<string> SleepingNightInterruptionReasons { get; set; }

        public bool TummyTimeDidPushUp { get; set; }

        public bool TummyTimeDidRolledLeft { get; set; }

        public bool TummyTimeDidRolledRight { get; set; }
    }
}
