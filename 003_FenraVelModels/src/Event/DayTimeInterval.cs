/*
 * Pairs a days-of-week value with a collection of time ranges. Both are serialized, and both call
 * RaisePropertyChanged only when the assigned value differs from the stored one.
 * Event.ValidateRecurring reads DaysOfWeek from each interval and treats DaysOfWeek.None on all of
 * them as no day selected.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.Event;

namespace FenraVel.Models.Event
{
    [DataContract(Name = nameof(DayTimeInterval), Namespace = "http://FenraVel.Me/FenraVel")]
    public class DayTimeInterval : CustomModelBase
    {
        #region Public Properties

        #region DaysOfWeek

        private DaysOfWeek _daysOfWeek;

        [DataMember]
        public DaysOfWeek DaysOfWeek
        {
            get => _daysOfWeek;
            set
            {
                if (value == _daysOfWeek)
                {
                    return;
                }

                _daysOfWeek = value;

                RaisePropertyChanged("DaysOfWeek");
            }
        }

        #endregion

        #region TimeRanges

        private ObservableCollection<TimeRange> _timeRanges;

        [DataMember]
        public ObservableCollection<TimeRange> TimeRanges
        {
            // Unlike BathTime.ProductUsages, this getter creates nothing, so the collection stays
            // null until it is assigned.
            get => _timeRanges;
            set
            {
                if (value == _timeRanges)
                {
                    return;
                }

                _timeRanges = value;

                RaisePropertyChanged("TimeRanges");
            }
        }

        #endregion

        #endregion
    }
}
