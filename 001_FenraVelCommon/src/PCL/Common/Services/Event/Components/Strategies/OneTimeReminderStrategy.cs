using System;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components.Strategies
{
    public class OneTimeReminderStrategy : ReminderStrategyBase
    {
        public OneTimeReminderStrategy(INotificationTitleAndMessageGenerator titleAndMessageGenerator) 
            : base(titleAndMessageGenerator)
        {}        
        
        /// <summary>
        /// Never asks for a refresh; the single occurrence is rebuilt from StartDate each time it
        /// is processed.
        /// </summary>
        public override Task<bool> IsReadyForRefreshTriggerAsync()
        {
            //We get our single occurrence from the EventRecurrence then delete it so it gets picked up for delete in garbage collection. So we always start from scratch.
            return Task.FromResult(false);
        }

        public override DateTime? GetNextOccurrenceUsingPreppedState(DateTime? lastOccurrence)
        {
            // Once StartDate has passed, no occurrence is produced at all.
            if (DateTime.Now > EventToProcess.StartDate)
                return null;

            return GetNextOccurrence(lastOccurrence, EventToProcess);
        }

        public override DateTime? GetNextOccurrenceForReporting(DateTime lastOccurrence, global::FenraVel.Models.Event.Event eventToProcess)
        {
            return GetNextOccurrence((DateTime?)lastOccurrence, eventToProcess);
        }

        public virtual DateTime? GetNextOccurrence(DateTime? lastOccurrence, global::FenraVel.Models.Event.Event eventToProcess)
        {
            //If we already already generated an occurrence, then there is no more
            if (lastOccurrence.HasValue && lastOccurrence.Value >= eventToProcess.StartDate)
                return null;

            return eventToProcess.StartDate;
        }

        public override bool IsOccurrenceInReminderActivePeriod(Reminder reminder, DateTime occurrence)
        {
            return true;
        }

        public override EventReminderHistory GetEventReminderHistoryForRun()
        {
            //Won't save since we regenerate this each time.
            return null;
        }

        public override DateTime? GenerateSyncWarningOccurrence(DateTime lastOccurrence)
        {
            return null;
        }
    }
}
