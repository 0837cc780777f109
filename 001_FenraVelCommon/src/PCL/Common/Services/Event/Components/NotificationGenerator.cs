/*
 * Turns one event's reminder settings into scheduled device notifications, and clears them again.
 * CreateNotifications asks the strategy for the event's occurrences. For each occurrence inside
 * the reminder's active period, it schedules a first and/or second reminder through
 * IReminderToNotification. After the last occurrence it may add a single sync warning
 * notification. ResetAsync undoes this for an event: it deletes the event's reminder history, then
 * cancels every notification whose id starts with the event's prefix, which reminder and warning
 * notifications share.
 */
using System;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Contracts.Services.Notification;
using FenraVel.Models.Enums.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components
{
    public class NotificationGenerator : INotificationGenerator
    {
        /// <summary>
        /// Appended to notification ids to tell the first and second reminder of one occurrence
        /// apart.
        /// </summary>
        public const string FirstNotificationIdSuffix = "First";
        public const string SecondNotificationIdSuffix = "Second";
        private readonly IEventReminderHistoryStore _eventReminderHistoryStore;
        private readonly IDeviceNotificationService _notificationService;
        private readonly IReminderToNotification _reminderToNotification;

        public NotificationGenerator(IEventReminderHistoryStore eventReminderHistoryStore,
            IDeviceNotificationService notificationService,
            IReminderToNotification reminderToNotification)
        {
            _eventReminderHistoryStore = eventReminderHistoryStore;
            _notificationService = notificationService;
            _reminderToNotification = reminderToNotification;
        }


        public void CreateNotifications(global::FenraVel.Models.Event.Event eventToProcess, global::FenraVel.Models.Event.Reminder reminder, IReminderStrategy strategy)
        {
            // A reminder counts as configured only when its interval is neither Unknown nor None.
            // These two flags gate every scheduling call below.
            var firstReminderConfigured = reminder.FirstReminderInterval != ReminderInterval.Unknown && reminder.FirstReminderInterval != ReminderInterval.None;
            var secondReminderConfigured = reminder.SecondReminderInterval != ReminderInterval.Unknown && reminder.SecondReminderInterval != ReminderInterval.None;

            var occurrences = strategy.GenerateOccurrences();
            for (int i = 0; i < occurrences.Count; i++)
            {
                var occurrence = occurrences[i];
                // Occurrences outside the reminder's active period get no reminders. The loop
                // still continues, so the last occurrence can seed the sync warning.
                if (strategy.IsOccurrenceInReminderActivePeriod(reminder, occurrence))
                {
                    if (firstReminderConfigured)
                    {
                        _reminderToNotification.CreateNotificationForOccurrence(strategy, eventToProcess, occurrence, reminder.FirstReminderInterval, reminder.FirstReminderCustomInterval, reminder.FirstIsInsistentNotification, FirstNotificationIdSuffix);
                    }

                    if (secondReminderConfigured)
                    {
                        _reminderToNotification.CreateNotificationForOccurrence(strategy, eventToProcess, occurrence, reminder.SecondReminderInterval, reminder.SecondReminderCustomInterval, reminder.SecondIsInsistentNotification, SecondNotificationIdSuffix);
                    }
                }

                // Runs once, on the final occurrence, whether or not that occurrence was in the
                // active period. An empty occurrence list never enters the loop, so no warning is
                // made.
                if (i + 1 == occurrences.Count)
                {
                    // Last Event and notification configured 
                    if (firstReminderConfigured || secondReminderConfigured)
                    {
                        // No warning is made for recurring events whose interval starts when the
                        // activity started.
                        if (eventToProcess.Type != EventType.Recurring 
                            || eventToProcess.RecurringEventIntervalStartMethod != IntervalStartMethod.ActivityStartedAt)
                        {
                            var syncWarningOccurrence = strategy.GenerateSyncWarningOccurrence(occurrence);
                            var counter = 0;
                            const int maxNumberOfIterations = 200;
                            // Steps forward from the last occurrence until one of three things
                            // happens: a warning time lies in the active period, the strategy
                            // returns null, or 200 steps have passed. Because of the cap, a value
                            // produced by the 200th step is not checked here and is dropped by the
                            // test below.
                            while (counter < maxNumberOfIterations
                                   && syncWarningOccurrence.HasValue 
                                   && !strategy.IsOccurrenceInReminderActivePeriod(reminder, syncWarningOccurrence.Value))
                            {
                                syncWarningOccurrence = strategy.GenerateSyncWarningOccurrence(syncWarningOccurrence.Value);
                                ++counter;
                            }

                            if (counter < maxNumberOfIterations && syncWarningOccurrence.HasValue)
                            {
                                // The warning is insistent if either configured reminder is
                                // insistent.
                                var isInsistentNotification = (firstReminderConfigured && reminder.FirstIsInsistentNotification) 
                                                                || (secondReminderConfigured && reminder.SecondIsInsistentNotification);
                                _reminderToNotification.CreateSyncWarningNotificationForOccurrence(strategy, eventToProcess, syncWarningOccurrence.Value, occurrence, isInsistentNotification);
                            }
                        }
                    }
                }
            }
        }

        public async Task ResetAsync(Guid eventId)
        {
            // The history deletion is awaited before the notifications are cancelled.
            await _eventReminderHistoryStore.DeleteEventReminderHistoryByEventIdAsync(eventId);
            await _notificationService.CancelNotificationsByPrefixAsync(ReminderToNotification.GenerateNotificationIdPrefix(eventId));
        }
    }
}
