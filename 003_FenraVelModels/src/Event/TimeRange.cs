using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Event
{
    /// <summary>
    /// A part of the day, from a start time to an end time. An end of 24:00 runs to midnight; a
    /// new range covers the whole day.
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
            Start = TimeSpan.Zero;
            End = TimeSpan.FromDays(1);
        }

        public TimeRange(int startHour, int startMinute, int endHour, int endMinute)
        {
            Start = new TimeSpan(startHour, startMinute, 0);
            End = new TimeSpan(endHour, endMinute, 0);
        }

        public bool IsAllDay
        {
            get { return Start == TimeSpan.Zero && End >= TimeSpan.FromDays(1); }
        }

        public string FormattedStartAndEnd
        {
            get { return $"{DateTime.Today.Add(Start):t} - {DateTime.Today.Add(End):t}"; }
        }

        /// <summary>
        /// True when the time of day falls in the range, both ends included.
        /// </summary>
        public bool IsIn(TimeSpan timeOfDay)
        {
            return timeOfDay >= Start && timeOfDay <= End;
        }
    }
}
