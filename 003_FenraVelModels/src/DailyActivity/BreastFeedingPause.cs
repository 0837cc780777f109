using System;
using System.Collections.Generic;

namespace FenraVel.Models.DailyActivity
{
    /// <summary>
    /// One pause in a breast feeding session: from the stop of one interval to the start of the next.
    /// </summary>
    public class BreastFeedingPause
    {
        public DateTime PauseStarted { get; set; }

        public DateTime PauseEnded { get; set; }

        public List<string> Reasons { get; set; } = new List<string>();

        public TimeSpan Length
        {
            get { return PauseEnded - PauseStarted; }
        }
    }
}
