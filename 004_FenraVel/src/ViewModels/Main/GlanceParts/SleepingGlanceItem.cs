/*
 * Glance entry for sleep. It holds awake and sleeping start times, nap and overnight totals and
 * awake-window totals. The elapsed and total strings are recomputed from DateTime.Now on every
 * read, so a refresh message keeps them current.
 */
using System;

namespace FenraVel.ViewModels.Main.GlanceParts
{
    public class SleepingGlanceItem : GlanceItem
    {
        public DateTime AwakeSince { get; set; }

        public string TimeAwakeFormatted
        {
            get { return TimeSpanToTime(DateTime.Now - AwakeSince); }
        }

        public bool IsSleeping { get; set; }

        public DateTime SleepingSince { get; set; }

        public string TimeSleepingFormatted
        {
            get { return TimeSpanToTime(DateTime.Now - SleepingSince); }
        }

        public double NapCount { get; set; }

        public TimeSpan NapLength { get; set; }

        public TimeSpan OvernightLength { get; set; }

        public TimeSpan TotalLength
        {
            // While sleeping, the running sleep is added to the totals. For example, naps of 1:30
            // and overnight 8:00, with sleep that began 40 minutes ago, give 10:10; when not
            // sleeping, only the two stored lengths are added.
            get { return (!IsSleeping ? NapLength + OvernightLength : NapLength + OvernightLength + (DateTime.Now - SleepingSince)); }
        }

		public string NapLengthFormatted
        {
            get { return TimeSpanToTime(NapLength); }
        }

        public string OvernightLengthFormatted
        {
            get { return TimeSpanToTime(OvernightLength); }
        }

		public string TotalLengthFormatted
        {
            get { return TimeSpanToTime(TotalLength); }
        }

        public bool ShowAwakeWindowDetails { get; set; }

        public TimeSpan AwakeTotalLength { get; set; }

        public TimeSpan AwakeAvgLength { get; set; }

		public string AwakeTotalLengthFormatted
        {
            get { return TimeSpanToTime(AwakeTotalLength); }
        }

		public string AwakeAvgLengthFormatted
        {
            get { return TimeSpanToTime(AwakeAvgLength); }
        }
    }
}
