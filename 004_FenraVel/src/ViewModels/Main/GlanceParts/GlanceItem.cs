/*
 * Base of all glance entries. It holds the last activity, the next event and the reminder state,
 * and turns them into display strings and flags that read DateTime.Now on every get. Each instance
 * registers with the default messenger when constructed; a GlanceRefreshTimesMessage makes it
 * re-raise all its properties so bound views recompute the times. Dispose unregisters the item,
 * and until then every such message reaches it.
 */
using System;
using FenraVel.Common.PCL.Common.Helpers;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Base;
using FenraVel.Models.Enums;
using FenraVel.Models.Event;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Resx.Main;

namespace FenraVel.ViewModels.Main.GlanceParts
{
    public class GlanceItem : CustomModelBase, IDisposable
    {
        public ValidMenuItems DisplayDetailsMenuItem;
        
        public GlanceItem()
        {
            RegisterMessages();
            IsEventReminderAvailable = true;
            IsAddNewAvailable = true;
            IsHistoryAvailable = true;
        }

        private void RegisterMessages()
        {
            Messenger.Default.Register<GlanceRefreshTimesMessage>(this, RaisePropertyChangedForAll);
        }

        private void RaisePropertyChangedForAll(GlanceRefreshTimesMessage glanceRefreshTimesMessage)
        {
            // An empty property name tells bindings that every property changed, so all the
            // time-based strings are read again.
            RaisePropertyChanged(string.Empty);
        }
        
        public IActivity LastOccurredActivity { get; set; }

        public DateTime LastOccurredOn { get; set; }

        public DateTime? EndedAt { get; set; }

        public bool UseEndedAtForTimeSince
        {
            get { return EndedAt.HasValue; }
        }

        public bool IsInProcessSessionActive { get; set; }

        public DateTime? ActiveSessionStartedAt { get; set; }

        public string TimeSinceLastOccurredFormatted
        {
            // A set EndedAt takes precedence over LastOccurredOn; for example, ended at 10:00 with
            // the time now 11:30 gives "1:30".
            get { return TimeSpanToTime(DateTime.Now - (UseEndedAtForTimeSince ? EndedAt.Value : LastOccurredOn)); }
        }

        public string ActivityName { get; set; }

        /// <summary>
        /// Under a day the result is "h:mm", e.g. 1h05m gives "1:05". From one day up it switches
        /// to total hours, e.g. 1 day 3h 20m gives "27h 20m", because the "h" format drops days.
        /// A negative span is shown by its size, the overdue header telling which way it goes.
        /// </summary>
        internal string TimeSpanToTime(TimeSpan timeSpan)
        {
            if (timeSpan < TimeSpan.Zero)
            {
                return TimeSpanToTime(timeSpan.Negate());
            }
            if (timeSpan.Days >= 1)
            {
                return string.Format("{0}h {1}m", Math.Floor(timeSpan.TotalHours), timeSpan.Minutes);
            }
            return timeSpan.ToString(@"h\:mm");
        }

        public bool HasEvent { get; set; }

        public DateTime? NextOccurrence { get; set; }

        public bool HasNextOccurrence
        {
            get { return NextOccurrence.HasValue; }
        }

        public string TimeUntilNextOccurrenceFormatted
        {
            // Shows the time left until the next occurrence; once overdue, the time past it.
            get { return (NextOccurrence.HasValue ? TimeSpanToTime(NextOccurrence.Value - DateTime.Now) : string.Empty); }
        }

        public bool IsNextEventOverdue
        {
            // An occurrence is overdue only once it is strictly earlier than now; with no next
            // occurrence the value is false.
            get { return (NextOccurrence.HasValue ? NextOccurrence.Value < DateTime.Now : false); }
        }

        public bool HighlightEventDetailHeader
        {
            // This is true from ten minutes before the occurrence onward, overdue included; for
            // example, a next occurrence at 12:05 is already highlighted at 11:58.
            get { return (NextOccurrence.HasValue ? NextOccurrence.Value < DateTime.Now.AddMinutes(10) : false); }
        }

        public bool HasFutureActivePeriod
        {
            get { return StartOfNextActivePeriodAt.HasValue; }
        }

        public DateTime? StartOfNextActivePeriodAt { get; set; }

        public string StartOfNextActivePeriodAtFormatted
        {
            get
            {
                if (!StartOfNextActivePeriodAt.HasValue)
                {
                    return string.Empty;
                }

                // Days drops partial days, so 30 hours ahead gives 1 and 20 hours ahead gives 0.
                // In the 0 case the clock time is shown even if the start falls on the next
                // calendar day.
                var daysUntil = (StartOfNextActivePeriodAt.Value - DateTime.Now).Days;
                string timeDescription;
                switch (daysUntil)
                {
                    case 0:
                        timeDescription = DateTimeExtensions.ToDeviceShortTimeString(StartOfNextActivePeriodAt.Value);
                        break;
                    case 1:
                        timeDescription = Locale_Glance.ResumingAfter_1Day_Label;
                        break;
                    default:
                        timeDescription = string.Format(Locale_Glance.ResumingAfter_Days_Label, daysUntil);
                        break;
                }

                return string.Format(Locale_Glance.ResumingAfter_Text, timeDescription);
            }
        }

        public bool IsEventReminderActive { get; set; }

        public bool IsEventReminderAvailable { get; set; }

        public bool HasEventExtendedDetails { get; set; }

        public bool ShowEventExtendedDetailsLabel { get; set; }

        public string EventExtendedDetailsLabel { get; set; }

        public string EventExtendedDetails { get; set; }
        
        public Event RelatedEvent { get; set; }

        public bool ShowEventRow
        {
            // The row is shown when any of the extended-details label, a next occurrence or a
            // future active period applies.
            get { return (ShowEventExtendedDetailsLabel) || HasNextOccurrence || HasFutureActivePeriod; }
        }

        public bool IsAddNewAvailable { get; set; }

        public bool IsHistoryAvailable { get; set; }

        public void Dispose()
        {
            // This removes every registration of this item from the default messenger, which stops
            // the refresh messages.
            Messenger.Default.Unregister(this);
        }
    }
}
