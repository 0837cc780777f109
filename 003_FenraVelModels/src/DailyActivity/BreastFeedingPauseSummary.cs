using System;
using System.Collections.Generic;
using System.Linq;

namespace FenraVel.Models.DailyActivity
{
    /// <summary>
    /// The pauses of a breast feeding session that share one stop reason.
    /// </summary>
    public class BreastFeedingPauseSummary
    {
        public string Reason { get; set; }

        public List<BreastFeedingPause> Interruptions { get; } = new List<BreastFeedingPause>();

        public int Count
        {
            get { return Interruptions.Count; }
        }

        public TimeSpan TotalLength
        {
            get { return new TimeSpan(Interruptions.Sum(i => i.Length.Ticks)); }
        }
    }
}
