/*
 * Accumulates pumping time for each breast on top of the shared timer. While the timer runs, each
 * side's current length is its stored previous total plus the span from RunningLength, counted for
 * Left, for Right, or for both when PumpingType is Both. When counting stops, that span is added
 * to the stored totals of the sides selected at that moment, and only then is the base timer
 * stopped. The stored totals and PumpingType are data members, so a session can be persisted and
 * resumed.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Models.Enums;

namespace FenraVel.Models.Controls
{
    /// <summary>
    /// The pumping timer counts each side on its own: while running, the time goes to the side
    /// chosen in PumpingType, or to both sides at once when both are pumped together.
    /// </summary>
    [DataContract(Name = "PumpingTimer", Namespace = "http://FenraVel.example/FenraVel")]
    public class PumpingTimer : BaseTimer
    {
        private PumpingTypeEnum _pumpingType;
        private TimeSpan _leftPreviousSessionLength;
        private TimeSpan _rightPreviousSessionLength;
        private int _soundReminderAfterInMinutes;

        [DataMember]
        public PumpingTypeEnum PumpingType
        {
            get { return _pumpingType; }
            set
            {
                if (_pumpingType == value) return;
                // The screen lets the side change only while the timer is not running.
                _pumpingType = value;
                RaisePropertyChanged(nameof(PumpingType));
            }
        }

        [DataMember]
        public TimeSpan LeftPreviousSessionLength
        {
            get { return _leftPreviousSessionLength; }
            set
            {
                if (_leftPreviousSessionLength == value) return;
                _leftPreviousSessionLength = value;
                RaisePropertyChanged(nameof(LeftPreviousSessionLength));
            }
        }

        [DataMember]
        public TimeSpan RightPreviousSessionLength
        {
            get { return _rightPreviousSessionLength; }
            set
            {
                if (_rightPreviousSessionLength == value) return;
                _rightPreviousSessionLength = value;
                RaisePropertyChanged(nameof(RightPreviousSessionLength));
            }
        }

        /// <summary>
        /// After how many minutes of pumping a sound reminds the user.
        /// </summary>
        [DataMember]
        public int SoundReminderAfterInMinutes
        {
            get { return _soundReminderAfterInMinutes; }
            set
            {
                if (_soundReminderAfterInMinutes == value) return;
                _soundReminderAfterInMinutes = value;
                RaisePropertyChanged(nameof(SoundReminderAfterInMinutes));
            }
        }

        public TimeSpan LeftCurrentSessionLength
        {
            // Reads DateTime.Now on each get, so the value grows while the timer runs; for
            // example, a previous 5 minutes with 3 minutes running gives 8 minutes.
            get { return LeftPreviousSessionLength + (CountsLeft ? RunningLength(DateTime.Now) : TimeSpan.Zero); }
        }

        public TimeSpan RightCurrentSessionLength
        {
            get { return RightPreviousSessionLength + (CountsRight ? RunningLength(DateTime.Now) : TimeSpan.Zero); }
        }

        /// <summary>
        /// Any PumpingType other than Left or Both adds no running time to the left side.
        /// </summary>
        private bool CountsLeft
        {
            get { return PumpingType == PumpingTypeEnum.Left || PumpingType == PumpingTypeEnum.Both; }
        }

        private bool CountsRight
        {
            get { return PumpingType == PumpingTypeEnum.Right || PumpingType == PumpingTypeEnum.Both; }
        }

        protected override void StopCounting(DateTime now)
        {
            // The span is measured once with the given time, so with Both each side receives
            // exactly the same amount.
            var running = RunningLength(now);
            // The sides are read at the moment counting stops, so the whole running span goes to
            // whichever side is selected then.
            if (CountsLeft)
                LeftPreviousSessionLength += running;
            if (CountsRight)
                RightPreviousSessionLength += running;

            base.StopCounting(now);
        }
    }
}
