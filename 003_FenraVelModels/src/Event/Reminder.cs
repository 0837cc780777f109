/*
 * Bindable reminder settings tied to one EventId, serialized through data-contract members: an
 * active flag, two reminder slots, and the active days of week and day-time intervals. Each slot
 * has an interval choice, a custom days/hours/minutes interval and an insistent flag. Each setter
 * returns early on an equal value; otherwise it stores the value and passes its property name to
 * RaisePropertyChanged from CustomModelBase. Both custom-interval properties create an empty
 * ReminderCustomInterval on first read, so callers can set Days, Hours or Minutes without a null
 * check. The day-time interval collection has no such default.
 */
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.Event;
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace FenraVel.Models.Event
{
    [DataContract(Name = "Reminder", Namespace = "http://FenraVel.Me/FenraVel")]
    public class Reminder : CustomModelBase, IEntity
    {
        #region Private Fields

        private Guid _id;
        private Guid _eventId;
        private DateTime _lastUpdatedOn;
        private bool _isActive;
        private ReminderInterval _firstReminderInterval;
        /// <summary>
        /// Stays null until FirstReminderCustomInterval is read or assigned; the getter fills it on
        /// first read.
        /// </summary>
        private ReminderCustomInterval _firstReminderCustomInterval;
        private bool _firstIsInsistentNotification;
        private ReminderInterval _secondReminderInterval;
        private ReminderCustomInterval _secondReminderCustomInterval;
        private bool _secondIsInsistentNotification;
        private DaysOfWeek _activeDaysOfWeek;
        /// <summary>
        /// Not created by default: ActiveDayTimeIntervals returns null until a collection is
        /// assigned, so callers must check for null before adding items.
        /// </summary>
        private ObservableCollection<DayTimeInterval> _activeDayTimeIntervals;

        #endregion

        #region Public Properties

        [DataMember]
        public Guid Id
        {
            get { return _id; }
            set
            {
                // Guid compares by value, so reassigning the same id returns here and
                // RaisePropertyChanged is not called.
                if (value == _id) return;
                _id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        [DataMember]
        public Guid EventId
        {
            get { return _eventId; }
            set
            {
                if (value == _eventId) return;
                _eventId = value;
                RaisePropertyChanged(nameof(EventId));
            }
        }

        [DataMember]
        public DateTime LastUpdatedOn
        {
            get { return _lastUpdatedOn; }
            set
            {
                // DateTime == compares ticks and ignores Kind, so a value with the same ticks but
                // a different Kind counts as unchanged, and the old Kind is kept.
                if (_lastUpdatedOn == value) return;
                _lastUpdatedOn = value;
                RaisePropertyChanged(nameof(LastUpdatedOn));
            }
        }

        [DataMember]
        public Boolean IsActive
        {
            get { return _isActive; }
            set
            {
                if (value == _isActive) return;
                _isActive = value;
                RaisePropertyChanged(nameof(IsActive));
            }
        }

        [DataMember]
        public ReminderInterval FirstReminderInterval
        {
            get { return _firstReminderInterval; }
            set
            {
                if (value == _firstReminderInterval) return;
                _firstReminderInterval = value;
                RaisePropertyChanged(nameof(FirstReminderInterval));
            }
        }

        [DataMember]
        public ReminderCustomInterval FirstReminderCustomInterval
        {
            // The first read stores a new empty instance without calling RaisePropertyChanged.
            // Serializing the object also reads this getter, so an unset interval is written as 0
            // days, 0 hours and 0 minutes.
            get { return _firstReminderCustomInterval ?? (_firstReminderCustomInterval = new ReminderCustomInterval()); }
            set
            {
                // Assigning the instance already held returns here. Assigning null is accepted,
                // and the next read replaces it with a fresh empty instance, again without
                // notification.
                if (value == _firstReminderCustomInterval) return;
                _firstReminderCustomInterval = value;
                RaisePropertyChanged(nameof(FirstReminderCustomInterval));
            }
        }

        [DataMember]
        public Boolean FirstIsInsistentNotification
        {
            get { return _firstIsInsistentNotification; }
            set
            {
                if (value == _firstIsInsistentNotification) return;
                _firstIsInsistentNotification = value;
                RaisePropertyChanged(nameof(FirstIsInsistentNotification));
            }
        }

        [DataMember]
        public ReminderInterval SecondReminderInterval
        {
            get { return _secondReminderInterval; }
            set
            {
                if (value == _secondReminderInterval) return;
                _secondReminderInterval = value;
                RaisePropertyChanged(nameof(SecondReminderInterval));
            }
        }

        [DataMember]
        public ReminderCustomInterval SecondReminderCustomInterval
        {
            // Same lazy default as the first slot. Each getter creates its own instance, so
            // editing one slot leaves the other unchanged unless one instance was assigned to
            // both.
            get { return _secondReminderCustomInterval ?? (_secondReminderCustomInterval = new ReminderCustomInterval()); }
            set
            {
                if (value == _secondReminderCustomInterval) return;
                _secondReminderCustomInterval = value;
                RaisePropertyChanged(nameof(SecondReminderCustomInterval));
            }
        }

        [DataMember]
        public Boolean SecondIsInsistentNotification
        {
            get { return _secondIsInsistentNotification; }
            set
            {
                if (value == _secondIsInsistentNotification) return;
                _secondIsInsistentNotification = value;
                RaisePropertyChanged(nameof(SecondIsInsistentNotification));
            }
        }

        [DataMember]
        public DaysOfWeek ActiveDaysOfWeek
        {
            get { return _activeDaysOfWeek; }
            set
            {
                if (value == _activeDaysOfWeek) return;
                _activeDaysOfWeek = value;
                RaisePropertyChanged(nameof(ActiveDaysOfWeek));
            }
        }

        [DataMember]
        public ObservableCollection<DayTimeInterval> ActiveDayTimeIntervals
        {
            get { return _activeDayTimeIntervals; }
            set
            {
                // Compares the collection reference only. Adding or removing items in the current
                // collection never passes through this setter.
                if (value == _activeDayTimeIntervals) return;
                _activeDayTimeIntervals = value;
                RaisePropertyChanged(nameof(ActiveDayTimeIntervals));
            }
        }
        #endregion
    }
}
