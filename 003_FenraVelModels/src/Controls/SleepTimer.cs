using System;
using System.Runtime.Serialization;
using FenraVel.Models.DailyActivity;

namespace FenraVel.Models.Controls
{
    /// <summary>
    /// The sleep timer runs from the start of the sleep to its end; the time the child was awake
    /// in between (the sleep's interruptions) does not count as sleep.
    /// </summary>
    [DataContract(Name = "SleepTimer", Namespace = "http://FenraVel.example/FenraVel")]
    public class SleepTimer : BaseTimer
    {
        private DateTime _endTime;
        private bool _overwriteCanDelete;
        private Sleeping _sleepActivity;

        /// <summary>
        /// When the sleep ended; set when the timer stops, or by the user. It is the end of the sleep
        /// being timed.
        /// </summary>
        [DataMember]
        public DateTime EndTime
        {
            get { return _endTime; }
            set
            {
                if (_endTime == value) return;
                _endTime = value;
                if (SleepActivity != null)
                    SleepActivity.EndedAt = value;
                RaisePropertyChanged(nameof(EndTime));
            }
        }

        /// <summary>
        /// True when a sleep length the user typed may replace the one the timer counted.
        /// </summary>
        public bool OverwriteCanDelete
        {
            get { return _overwriteCanDelete; }
            set
            {
                if (_overwriteCanDelete == value) return;
                _overwriteCanDelete = value;
                RaisePropertyChanged(nameof(OverwriteCanDelete));
            }
        }

        /// <summary>
        /// The sleep being timed; its interruptions are taken off the session length. The timer
        /// starts where the sleep does, and its start and end are the sleep's.
        /// </summary>
        public Sleeping SleepActivity
        {
            get { return _sleepActivity; }
            set
            {
                _sleepActivity = value;
                if (value != null)
                    StartTime = value.OccurredDate;
            }
        }

        /// <summary>
        /// The timer's start (set when it starts, or by the user) is the start of the sleep.
        /// </summary>
        public override void PropertyChangedFinished(string propertyName)
        {
            base.PropertyChangedFinished(propertyName);
            if (propertyName == nameof(StartTime) && SleepActivity != null)
                SleepActivity.OccurredDate = StartTime;
        }

        public override TimeSpan CurrentSessionLength
        {
            get
            {
                var length = base.CurrentSessionLength;
                if (SleepActivity == null)
                    return length;

                length -= TimeSpan.FromSeconds(SleepActivity.TotalInterruptionsInSeconds);
                return length < TimeSpan.Zero ? TimeSpan.Zero : length;
            }
        }

        /// <summary>
        /// A sleep started again goes on from its start, which stays the sleep's: the time counted
        /// before is counted from that start again.
        /// </summary>
        protected override void StartCounting(DateTime now)
        {
            if (PreviousSessionLength == TimeSpan.Zero)
                base.StartCounting(now);
            else
                PreviousSessionLength = TimeSpan.Zero;
        }

        protected override void StopCounting(DateTime now)
        {
            base.StopCounting(now);
            EndTime = now;
        }
    }
}
