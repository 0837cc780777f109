/*
 * Models a scheduled event for a child in a family, with identity and audit fields, a menu item
 * and an extended-data string. Its Type picks one of three schedules: one-time at StartDate, daily
 * on DailyDaysOfWeek at DailyOccurAtTimeOfDay, or recurring every FrequencyDays/Hours/Minutes
 * within ActiveDayTimeIntervals. The frequency setters also notify the computed
 * FormattedRecurringFrequency. ValidateEntity runs one check per schedule type before the base
 * validation. Each check adds or removes its own error, so changing Type clears errors left from
 * the previous type.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.Event;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using System.Runtime.Serialization;

namespace FenraVel.Models.Event
{
    /// <summary>
    /// Every stored property is marked DataMember. FormattedRecurringFrequency is not, so it is
    /// recomputed from the frequency parts rather than serialized.
    /// </summary>
    [DataContract(Name = nameof(Event), Namespace = "http://FenraVel.Me/FenraVel")]
    public class Event : CustomModelBase, IEntity
    {
        #region Public Properties

        #region Base Properties

        #region Id

        private Guid _id;

        [DataMember]
        public Guid Id
        {
            get { return _id; }
            set
            {
                // Guid equality, so Guid.Empty is accepted like any other id, and reassigning the
                // same id raises nothing.
                if (value == _id)
                {
                    return;
                }

                _id = value;

                RaisePropertyChanged("Id");
            }
        }

        #endregion

        #region LastUpdatedOn

        private DateTime _lastUpdatedOn;

        [DataMember]
        public DateTime LastUpdatedOn
        {
            get { return _lastUpdatedOn; }
            set
            {
                // DateTime equality compares ticks only, so the same instant with a different Kind
                // counts as unchanged and raises no notification.
                if (_lastUpdatedOn == value)
                {
                    return;
                }

                _lastUpdatedOn = value;

                RaisePropertyChanged("LastUpdatedOn");
            }
        }

        #endregion

        #region MenuItem

        private ValidMenuItems _menuItem;

        [DataMember]
        public ValidMenuItems MenuItem
        {
            get => _menuItem;
            set
            {
                if (value == _menuItem)
                {
                    return;
                }

                _menuItem = value;

                RaisePropertyChanged("MenuItem");
            }
        }

        #endregion

        #region ExtendedActivityData

        private string _extendedActivityData;

        [DataMember]
        public string ExtendedActivityData
        {
            get => _extendedActivityData;
            set
            {
                // String content comparison, so null and empty are distinct values. The string's
                // format is not checked in this class.
                if (value == _extendedActivityData)
                {
                    return;
                }

                _extendedActivityData = value;

                RaisePropertyChanged("ExtendedActivityData");
            }
        }

        #endregion

        #region CreatedByUserId

        private Guid _createdByUserId;

        [DataMember]
        public Guid CreatedByUserId
        {
            get { return _createdByUserId; }
            set
            {
                if (value == _createdByUserId)
                {
                    return;
                }

                _createdByUserId = value;

                RaisePropertyChanged("CreatedByUserId");
            }
        }

        #endregion

        #region CreatedOn

        private DateTime _createdOn;

        [DataMember]
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set
            {
                if (value == _createdOn)
                {
                    return;
                }

                _createdOn = value;

                RaisePropertyChanged("CreatedOn");
            }
        }

        #endregion

        #endregion

        #region Base Event Properties

        #region FamilyId

        private Guid _familyId;

        [DataMember]
        public Guid FamilyId
        {
            get { return _familyId; }
            set
            {
                if (value == _familyId)
                {
                    return;
                }

                _familyId = value;

                RaisePropertyChanged("FamilyId");
            }
        }

        #endregion

        #region ChildId

        private Guid _childId;

        [DataMember]
        public Guid ChildId
        {
            get { return _childId; }
            set
            {
                if (value == _childId)
                {
                    return;
                }

                _childId = value;

                RaisePropertyChanged("ChildId");
            }
        }

        #endregion

        #region CustomLabel

        private string _customLabel;

        [DataMember]
        public string CustomLabel
        {
            get { return _customLabel; }
            set
            {
                if (value == _customLabel)
                {
                    return;
                }

                _customLabel = value;

                RaisePropertyChanged("CustomLabel");
            }
        }

        #endregion

        #region EventVisibility

        private EventVisibility _eventVisibility;

        [DataMember]
        public EventVisibility EventVisibility
        {
            get { return _eventVisibility; }
            set
            {
                if (value == _eventVisibility)
                {
                    return;
                }

                _eventVisibility = value;

                RaisePropertyChanged("EventVisibility");
            }
        }

        #endregion

        #endregion

        #region Event Despriptor Properties

        #region Type

        private EventType _type;

        [DataMember]
        public EventType Type
        {
            get => _type;
            set
            {
                if (value == _type)
                {
                    return;
                }

                // Changing Type does not re-run validation. Errors for the new type appear or
                // clear only on the next ValidateEntity call.
                _type = value;
                RaisePropertyChanged("Type");
            }
        }

        #endregion

        #region StartDate

        /// <summary>
        /// StartDate is checked only when Type is OneTime; for the other types no check in this
        /// class reads it.
        /// </summary>
        private DateTime _startDate;

        [DataMember]
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                if (value == _startDate)
                {
                    return;
                }

                _startDate = value;

                RaisePropertyChanged("StartDate");
            }
        }

        #endregion

        #region IsActive

        private bool _isActive;

        [DataMember]
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (value == _isActive)
                {
                    return;
                }

                _isActive = value;
                RaisePropertyChanged("IsActive");
            }
        }

        #endregion

        #region DailyDaysOfWeek

        /// <summary>
        /// Compared with DaysOfWeek.None in ValidateDaily, and validated only when Type is Daily.
        /// </summary>
        private DaysOfWeek _dailyDaysOfWeek;

        [DataMember]
        public DaysOfWeek DailyDaysOfWeek
        {
            get => _dailyDaysOfWeek;
            set
            {
                if (value == _dailyDaysOfWeek)
                {
                    return;
                }

                _dailyDaysOfWeek = value;

                RaisePropertyChanged("DailyDaysOfWeek");
            }
        }

        #endregion

        #region DailyOccurAtTimeOfDay

        /// <summary>
        /// No check in this class limits this value, so a negative TimeSpan or one over a day is
        /// stored as given.
        /// </summary>
        private TimeSpan _dailyOccurAtTimeOfDay;

        [DataMember]
        public TimeSpan DailyOccurAtTimeOfDay
        {
            get => _dailyOccurAtTimeOfDay;
            set
            {
                if (value == _dailyOccurAtTimeOfDay)
                {
                    return;
                }

                _dailyOccurAtTimeOfDay = value;

                RaisePropertyChanged("DailyOccurAtTimeOfDay");
            }
        }

        #endregion

        #region FrequencyDays

        /// <summary>
        /// The three frequency parts start at zero and are combined only in ValidateRecurring and
        /// FormattedRecurringFrequency. They are never normalized, so 90 minutes stays 90 minutes
        /// rather than becoming 1 hour 30.
        /// </summary>
        private int _frequencyDays = 0;

        [DataMember]
        public int FrequencyDays
        {
            get => _frequencyDays;
            set
            {
                if (value == _frequencyDays)
                {
                    return;
                }

                _frequencyDays = value;

                RaisePropertyChanged("FrequencyDays");
                // FormattedRecurringFrequency has no backing field or setter, so its listeners
                // learn of a change only through this extra notification. The same call follows
                // each of the three frequency setters.
                RaiseFormattedRecurringFrequencyChanged();
            }
        }

        #endregion

        #region FrequencyHours

        private int _frequencyHours = 0;

        [DataMember]
        public int FrequencyHours
        {
            get => _frequencyHours;
            set
            {
                if (value == _frequencyHours)
                {
                    return;
                }

                _frequencyHours = value;

                RaisePropertyChanged("FrequencyHours");
                RaiseFormattedRecurringFrequencyChanged();
            }
        }

        #endregion

        #region FrequencyMinutes

        private int _frequencyMinutes = 0;

        [DataMember]
        public int FrequencyMinutes
        {
            get => _frequencyMinutes;
            set
            {
                if (value == _frequencyMinutes)
                {
                    return;
                }

                _frequencyMinutes = value;

                RaisePropertyChanged("FrequencyMinutes");
                RaiseFormattedRecurringFrequencyChanged();
            }
        }

        #endregion

        #region ActiveDayTimeIntervals

        /// <summary>
        /// This class never creates the collection, so it must be assigned before ValidateRecurring
        /// enumerates it for a recurring event.
        /// </summary>
        private ObservableCollection<DayTimeInterval> _activeDayTimeIntervals;

        [DataMember]
        public ObservableCollection<DayTimeInterval> ActiveDayTimeIntervals
        {
            get => _activeDayTimeIntervals;
            set
            {
                if (value == _activeDayTimeIntervals)
                {
                    return;
                }

                _activeDayTimeIntervals = value;

                RaisePropertyChanged("ActiveDayTimeIntervals");
            }
        }

        #endregion

        #region RecurringEventIntervalStartMethod

        /// <summary>
        /// Stored and notified only; no check in this class reads it.
        /// </summary>
        private IntervalStartMethod _recurringEventIntervalStartMethod;

        [DataMember]
        public IntervalStartMethod RecurringEventIntervalStartMethod
        {
            get => _recurringEventIntervalStartMethod;
            set
            {
                if (value == _recurringEventIntervalStartMethod)
                {
                    return;
                }

                _recurringEventIntervalStartMethod = value;

                RaisePropertyChanged("RecurringEventIntervalStartMethod");
            }
        }

        #endregion

        #endregion

        #region Formatted Properties

        #region FormattedRecurringFrequency

        public string FormattedRecurringFrequency
        {
            get
            {
                // Builds the text from the non-zero parts, in days, hours, minutes order, each
                // part followed by a space.
                var displayString = string.Empty;

                // Example: Days 0, Hours 2, Minutes 15 gives 2, the hours label, 15, the minutes
                // label, with a trailing space. Negative parts are non-zero, so they appear as
                // well.
                if (FrequencyDays != 0)
                {
                    // Plain assignment is enough here because displayString is still empty at this
                    // point.
                    displayString =
                        $"{FrequencyDays} {Resx.Event.Locale_AddEdit_Event.Frequency_Days_Label} ";
                }

                if (FrequencyHours != 0)
                {
                    displayString +=
                        $"{FrequencyHours} {Resx.Event.Locale_AddEdit_Event.Frequency_Hours_Label} ";
                }

                if (FrequencyMinutes != 0)
                {
                    displayString +=
                        $"{FrequencyMinutes} {Resx.Event.Locale_AddEdit_Event.Frequency_Mins_Label} ";
                }

                // When all three parts are zero the string stays empty, so the Never label is
                // returned instead.
                if (!string.IsNullOrWhiteSpace(displayString))
                {
                    return displayString;
                }

                return Resx.Shared.DayTimeInterval.Locale_DayTimeInterval.Never_Label;
            }
        }

        #endregion

        #region RaiseFormattedRecurringFrequencyChanged

        private void RaiseFormattedRecurringFrequencyChanged()
        {
            RaisePropertyChanged("FormattedRecurringFrequency");
        }

        #endregion

        #endregion

        #endregion

        #region Public Methods

        public override void ValidateEntity()
        {
            // All three checks run whatever the Type, because the non-matching ones must clear
            // their own errors. Their order does not matter, since each touches different keys:
            // StartDate, DailyDaysOfWeek, FrequencyMinutes and ActiveDayTimeIntervals.
            ValidateOneTime();
            ValidateDaily();
            ValidateRecurring();

            base.ValidateEntity();
        }

        #endregion

        #region Private Methods

        #region ValidateOneTime

        private void ValidateOneTime()
        {
            // The same resource value is passed to both AddError and RemoveError, so the removal
            // matches the entry that was added.
            var oneTimeDateInPastErrorSid = Resx.ModelValidation.Event.Locale_Validation_Event.OneTime_Date_In_Past;

            if (Type == EventType.OneTime)
            {
                // Compared with local time, so a StartDate that is a few seconds old already
                // counts as in the past; the error keeps HasErrors true, so the event is not saved.
                if (StartDate < DateTime.Now)
                {
                    AddError(nameof(StartDate), oneTimeDateInPastErrorSid, preventSave: false);
                }
                else
                {
                    RemoveError(nameof(StartDate), oneTimeDateInPastErrorSid);
                }
            }
            else
            {
                // Events of other types clear this error, so an error raised while the type was
                // OneTime does not outlive a change of type.
                RemoveError(nameof(StartDate), oneTimeDateInPastErrorSid);
            }
        }

        #endregion

        #region ValidateDaily

        private void ValidateDaily()
        {
            var dailyNoDaysSelectedErrorSid = Resx.ModelValidation.Event.Locale_Validation_Event.Daily_No_Days_Selected;

            if (Type == EventType.Daily)
            {
                // DaysOfWeek.None means no day chosen; any other value passes, including one that
                // names a single day.
                if (DailyDaysOfWeek == DaysOfWeek.None)
                {
                    AddError(nameof(DailyDaysOfWeek), dailyNoDaysSelectedErrorSid, preventSave: false);
                }
                else
                {
                    RemoveError(nameof(DailyDaysOfWeek), dailyNoDaysSelectedErrorSid);
                }
            }
            else
            {
                RemoveError(nameof(DailyDaysOfWeek), dailyNoDaysSelectedErrorSid);
            }
        }

        #endregion

        #region ValidateRecurring

        private void ValidateRecurring()
        {
            // Each error is keyed by a property name and tied to one resource value. The same pair
            // is used when adding and when removing, in both branches below.
            var minimumRecurringIntervalNotSatisfiedErrorSid = Resx.ModelValidation.Event.Locale_Validation_Event
                .Recurring_Min_Interval_Not_Satisfied;
            var recurringNoDaysSelected = Resx.ModelValidation.Event.Locale_Validation_Event
                .Recurring_No_Days_Selected;

            if (Type == EventType.Recurring)
            {
                #region Minimum Frequency is 30 Minutes

                // The TimeSpan(days, hours, minutes, seconds) constructor sums the parts. For
                // example, 0, 0, 20 gives 20 minutes and fails, while 0, 1, 0 gives 60 minutes and
                // passes. Mixed signs net out, so 1 hour and -40 minutes counts as 20 minutes.
                var totalRecurringIntervalLength = new TimeSpan(FrequencyDays, FrequencyHours, FrequencyMinutes, 0);
                // Exactly 30 minutes is not below the limit, so it passes.
                if (totalRecurringIntervalLength < new TimeSpan(0, 30, 0))
                {
                    // The error is attached to FrequencyMinutes even when the total comes mostly
                    // from the days or hours parts.
                    AddError(
                        nameof(FrequencyMinutes),
                        minimumRecurringIntervalNotSatisfiedErrorSid,
                        preventSave: false);
                }
                else
                {
                    RemoveError(nameof(FrequencyMinutes), minimumRecurringIntervalNotSatisfiedErrorSid);
                }

                #endregion

                #region Active Day

                // All returns true for an empty collection, so a recurring event with no intervals
                // gets the same error as one whose intervals all have DaysOfWeek.None. A single
                // interval with any day set clears the error.
                if (ActiveDayTimeIntervals.All(i => i.DaysOfWeek == DaysOfWeek.None))
                {
                    AddError(
                        nameof(ActiveDayTimeIntervals),
                        recurringNoDaysSelected,
                        preventSave: false);
                }
                else
                {
                    RemoveError(nameof(ActiveDayTimeIntervals), recurringNoDaysSelected);
                }

                #endregion
            }
            else
            {
                // Both recurring errors are cleared together whenever the event is not recurring.
                RemoveError(nameof(FrequencyMinutes), minimumRecurringIntervalNotSatisfiedErrorSid);
                RemoveError(nameof(ActiveDayTimeIntervals), recurringNoDaysSelected);
            }
        }

        #endregion

        #endregion
    }
}
