/*
 * Shared base for reminder strategies. It holds the event being processed and a prepared flag. It
 * builds an occurrence list by repeatedly asking the subclass for the next occurrence after the
 * previous one. Callers prepare state with PrepStateForProcessingAsync before any state-based call
 * and reset it with ClearState. Notification title and message text is delegated to the injected
 * generator.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components.Strategies
{
    public abstract class ReminderStrategyBase : IReminderStrategy
    {
        private readonly INotificationTitleAndMessageGenerator _titleAndMessageGenerator;
        /// <summary>
        /// Set only by PrepStateForProcessingAsync and reset by ClearState. Subclasses check it
        /// before they use EventToProcess.
        /// </summary>
        protected bool IsStatePrepared;
        protected global::FenraVel.Models.Event.Event EventToProcess;

        public abstract Task<bool> IsReadyForRefreshTriggerAsync();

        public abstract DateTime? GetNextOccurrenceUsingPreppedState(DateTime? lastOccurrence);

        public abstract DateTime? GetNextOccurrenceForReporting(DateTime lastOccurrence, global::FenraVel.Models.Event.Event eventToProcess);

        public abstract DateTime? GenerateSyncWarningOccurrence(DateTime lastOccurrence);

        public abstract bool IsOccurrenceInReminderActivePeriod(Reminder reminder, DateTime occurrence);

        public ReminderStrategyBase(INotificationTitleAndMessageGenerator titleAndMessageGenerator)
        {
            _titleAndMessageGenerator = titleAndMessageGenerator;
        }

        public IList<DateTime> GenerateOccurrences()
        {
            var occurrences = new List<DateTime>();

            // Starts from null, meaning no previous occurrence, and feeds each result back in. The
            // loop ends only when the subclass returns null, so every override must eventually
            // stop. Example: the recurring strategy yields one time and then null, giving a
            // one-element list.
            DateTime? occurrence = GetNextOccurrenceUsingPreppedState(null);
            while (occurrence.HasValue)
            {
                occurrences.Add(occurrence.Value);
                occurrence = GetNextOccurrenceUsingPreppedState(occurrence);
            }

            return occurrences;
        }

        public virtual void ClearState()
        {
            EventToProcess = null;
            IsStatePrepared = false;
        }

        public virtual Task PrepStateForProcessingAsync(global::FenraVel.Models.Event.Event eventToProcess)
        {
            // Base preparation only stores the event. Overrides call this first and then load
            // their own data.
            EventToProcess = eventToProcess;
            IsStatePrepared = true;

            // A completed task is returned, since nothing here is asynchronous.
            return Task.FromResult(true);
        }

        public virtual EventReminderHistory GetEventReminderHistoryForRun()
        {
            if (!IsStatePrepared)
                throw new InvalidOperationException("State not Prepaired. Call PrepStateForProcessing first.");

            // Only the event id is filled here. Subclasses add their own fields, or return null to
            // skip saving.
            return new EventReminderHistory { EventId = EventToProcess.Id };
        }

        public NotificationTitleAndMessage GenerateNotificationTitleAndMessage(ReminderInterval interval, ReminderCustomInterval customInterval, global::FenraVel.Models.Event.Event eventToProcess)
        {
            return _titleAndMessageGenerator.GenerateNotificationTitleAndMessage(interval, customInterval, eventToProcess);
        }

        public NotificationTitleAndMessage GenerateSyncWarningNotificationTitleAndMessage(global::FenraVel.Models.Event.Event eventToProcess)
        {
            return _titleAndMessageGenerator.GenerateSyncWarningNotificationTitleAndMessage(eventToProcess);
        }

        public bool GetIsStatePreparedForTesting()
        {
            return IsStatePrepared;
        }

        public global::FenraVel.Models.Event.Event GetEventToProcessForTesting()
        {
            return EventToProcess;
        }
    }
}
