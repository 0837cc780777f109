/*
 * Holds a custom reminder interval as three separate bindable integers: days, hours and minutes.
 * Each setter ignores an unchanged value; otherwise it stores the value and calls
 * RaisePropertyChanged with its name. Nothing checks ranges or normalizes values: Hours can hold
 * 30 or a negative number, and it is never folded into Days.
 */
using FenraVel.Models.Base;
using System.Runtime.Serialization;

namespace FenraVel.Models.Event
{
    [DataContract(Name = "ReminderCustomInterval", Namespace = "http://FenraVel.Me/FenraVel")]
    public class ReminderCustomInterval : CustomModelBase
    {
        #region Private Fields

        private int _days;
        private int _hours;
        private int _minutes;

        #endregion

        #region Public Properties

        [DataMember]
        public int Days
        {
            get { return _days; }
            set
            {
                // Fields start at 0, so setting 0 on a fresh instance returns here without
                // notification.
                if (value == _days) return;
                _days = value;
                RaisePropertyChanged(nameof(Days));
            }
        }

        [DataMember]
        public int Hours
        {
            get { return _hours; }
            set
            {
                if (value == _hours) return;
                _hours = value;
                RaisePropertyChanged(nameof(Hours));
            }
        }

        [DataMember]
        public int Minutes
        {
            get { return _minutes; }
            set
            {
                if (value == _minutes) return;
                _minutes = value;
                RaisePropertyChanged(nameof(Minutes));
            }
        }
        #endregion
    }
}
