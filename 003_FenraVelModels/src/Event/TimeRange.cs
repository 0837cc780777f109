using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Event
{
    /// <summary>
    /// A part of the day, from a start time to an end time; an end at or before the start runs past
    /// midnight, and a range from 0:00 to 0:00 is the whole day.
    /// </summary>
    [DataContract(Name = "TimeRange", Namespace = "http://FenraVel.example/FenraVel")]
    public class TimeRange : CustomModelBase
    {
        private TimeSpan _start;
        private TimeSpan _end;

        [DataMember]
        public TimeSpan Start
        {
            get { return _start; }
            set
            {
                if (_start == value) return;
                _start = value;
                RaisePropertyChanged(nameof(Start));
            }
        }

        [DataMember]
        public TimeSpan End
        {
            get { return _end; }
            set
            {
                if (_end == value) return;
                _end = value;
                RaisePropertyChanged(nameof(End));
            }
        }

        public TimeRange()
        {
        }

        public TimeRange(int startHour, int startMinute, int endHour, int endMinute)
        {
            Start = new TimeSpan(startHour, startMinute, 0);
            End = new TimeSpan(endHour, endMinute, 0);
        }

        public bool IsAllDay
        {
            get { return Start == End; }
        }

        public string FormattedStartAndEnd
        {
            get { return $"{DateTime.Today.Add(Start):t} - {DateTime.Today.Add(End):t}"; }
        }

        /// <summary>
        /// True when the time of day falls in the range; the end itself is outside.
        /// </summary>
        public bool IsIn(TimeSpan timeOfDay)
        {
            if (IsAllDay)
                return true;

            if (Start < End)
                return timeOfDay >= Start && timeOfDay < End;

            return timeOfDay >= Start || timeOfDay < End;
        }
    }
}
