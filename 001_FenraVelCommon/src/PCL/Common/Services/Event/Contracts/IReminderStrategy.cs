/*
 * Declares one reminder scheduling strategy. It prepares per-event state, generates occurrence
 * times, checks them against a reminder's active period, reports run history and builds
 * notification text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services.Event.Components;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Contracts
{
    public interface IReminderStrategy
    {
        Task PrepStateForProcessingAsync(FenraVel.Models.Event.Event eventToProcess);

        void ClearState();

        Task<bool> IsReadyForRefreshTriggerAsync();

        /// <summary>
        /// Unlike GetNextOccurrenceForReporting, this takes no event, so it works from what
        /// PrepStateForProcessingAsync set up.
        /// </summary>
        DateTime? GetNextOccurrenceUsingPreppedState(DateTime? lastOccurrence);

        DateTime? GetNextOccurrenceForReporting(DateTime lastOccurrence, FenraVel.Models.Event.Event eventToProcess);

        IList<DateTime> GenerateOccurrences();

        bool IsOccurrenceInReminderActivePeriod(Reminder reminder, DateTime occurrence);

        EventReminderHistory GetEventReminderHistoryForRun();

        /// <summary>
        /// Maps a real occurrence to its sync-warning time. IReminderToNotification receives both
        /// times.
        /// </summary>
        DateTime? GenerateSyncWarningOccurrence(DateTime lastOccurrence);

        NotificationTitleAndMessage GenerateNotificationTitleAndMessage(ReminderInterval interval,
            ReminderCustomInterval customInterval, FenraVel.Models.Event.Event eventToProcess);

        NotificationTitleAndMessage GenerateSyncWarningNotificationTitleAndMessage(FenraVel.Models.Event.Event eventToProcess);
    }
}
