using System;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components.Strategies
{
    /// <summary>
    /// This reminder type generates the next daily occurrence.
    /// We do this to avoid the challenge of users wanting to Activate/Deactivate per date.
    /// Implementation is as follow -
    ///
    /// Each day we attempt to generate a daily reminder for 10 days in advance.
    /// We then store this generated date in the EventReminderHistory and will not create a new daily reminder until we reach a date set in that history. 
    ///
    /// We will then only generate another daily reminder for one additional day. And on the following day, and so on, until we get to the point we are generating the date set.
    ///
    /// This way we spread the generation of dates and limit the impact on calculations for a given day.
    /// </summary>
    public class DailyReminderStrategy : ReminderStrategyBase
    {
        /// <summary>
        /// Upper bound in days for generated occurrences, measured both from the last occurrence
        /// and from today, so at most about ten days of reminders exist ahead of now.
        /// </summary>
        public const int StopCreatingReminderAfterDays = 10;

        private readonly IEventReminderHistoryStore _eventReminderHistoryStore;

        public DailyReminderStrategy(INotificationTitleAndMessageGenerator titleAndMessageGenerator,
                                     IEventReminderHistoryStore eventReminderHistoryStore)
            : base(titleAndMessageGenerator)
        {
            _eventReminderHistoryStore = eventReminderHistoryStore;
        }

        public override async Task<bool> IsReadyForRefreshTriggerAsync()
        {
            if (!IsStatePrepared)
                throw new InvalidOperationException("State not Prepaired. Call PrepStateForProcessing first.");

            EventReminderHistory history =
                await _eventReminderHistoryStore.GetEventReminderHistoryByEventIdAsync(EventToProcess.Id);
            if (history == null)
                return true;

            // Abs makes a LastRunOn in the future (for example after the device clock moved back)
            // still count as elapsed days.
            var daysLapsed = Math.Abs((DateTime.Now - history.LastRunOn).TotalDays);

            // A refresh happens at most once a day; this is what spreads generation so each run
            // adds roughly one more day at the far end.
            return daysLapsed >= 1;
        }

        public override DateTime? GetNextOccurrenceUsingPreppedState(DateTime? lastOccurrence)
        {
            if (!IsStatePrepared)
                throw new InvalidOperationException("State not Prepaired. Call PrepStateForProcessing first.");

            if (!lastOccurrence.HasValue)
            {
                // With no previous occurrence, a time still ahead today is moved back a day so
                // that today's slot itself gets generated; a time already passed today starts from
                // today and yields tomorrow.
                DateTime generateOccurrenceFromThisDate = DateTime.Today + EventToProcess.DailyOccurAtTimeOfDay;
                if (generateOccurrenceFromThisDate > DateTime.Now)
                    lastOccurrence = generateOccurrenceFromThisDate.AddDays(-1);
                else
                    lastOccurrence = generateOccurrenceFromThisDate;
            }

            return GetNextOccurrence(lastOccurrence.Value, EventToProcess);
        }

        public override DateTime? GetNextOccurrenceForReporting(DateTime lastOccurrence, global::FenraVel.Models.Event.Event eventToProcess)
        {
            return GetNextOccurrence(lastOccurrence, eventToProcess);
        }

        public virtual DateTime? GetNextOccurrence(DateTime lastOccurrence, global::FenraVel.Models.Event.Event eventToProcess)
        {
            var eventDate = lastOccurrence.Date;
            var occurAtTimeOfDay = eventToProcess.DailyOccurAtTimeOfDay;
            DateTime maxGenerateToThisDate = eventDate.AddDays(StopCreatingReminderAfterDays) + occurAtTimeOfDay;

            DateTime generatedDate = eventDate + occurAtTimeOfDay;

            // Skips the day's slot when the last occurrence is already at or within an hour of it,
            // or when it lies more than 12 hours in the past, so a stale occurrence is not
            // produced again.
            if ((lastOccurrence.AddHours(1) >= generatedDate)
             || (generatedDate < DateTime.Now.AddHours(-12)))
            {
                generatedDate = generatedDate.AddDays(1);
            }

            bool isGeneratedDateValid = false;
            // Both limits apply: ten days after the last occurrence and ten days after today. Once
            // neither window holds a matching weekday, null ends the generation loop in the base
            // class.
            while (generatedDate < maxGenerateToThisDate && generatedDate < DateTime.Today.AddDays(StopCreatingReminderAfterDays) + occurAtTimeOfDay)
            {
                // If DailyDaysOfWeek has no flags set, no day matches and the loop runs to the
                // limit, then returns null.
                var isValidDayOfWeek = eventToProcess.DailyDaysOfWeek.HasFlag(generatedDate.DayOfWeek.ToDaysOfWeek());
                if (isValidDayOfWeek)
                {
                    isGeneratedDateValid = true;
                    break;
                }
                generatedDate = generatedDate.AddDays(1);
            }

            if (!isGeneratedDateValid)
                return null;

            return generatedDate;
        }

        public override DateTime? GenerateSyncWarningOccurrence(DateTime lastOccurrence)
        {
            return null; //No need to support warnings yet because we will generate occurrences for 10 days in advance.
        }

        public override bool IsOccurrenceInReminderActivePeriod(global::FenraVel.Models.Event.Reminder reminder, DateTime occurrence)
        {
            return reminder.ActiveDaysOfWeek.HasFlag(occurrence.DayOfWeek.ToDaysOfWeek());
        }

        public override EventReminderHistory GetEventReminderHistoryForRun()
        {
            EventReminderHistory record = base.GetEventReminderHistoryForRun();

            // LastRunOn is what IsReadyForRefreshTriggerAsync compares with now to hold the next
            // refresh back for one day.
            record.LastRunOn = DateTime.Now;

            return record;
        }
    }
}
