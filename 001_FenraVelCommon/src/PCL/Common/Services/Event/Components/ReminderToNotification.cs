/*
 * Converts a reminder for one event occurrence into a scheduled device notification. For
 * reminders, the notification time is the occurrence minus either a fixed lead time from a static
 * table or a custom days/hours/minutes span. For sync warnings, it is a set number of minutes
 * before the warning time. Each key is built as Rem-, five characters of the event id, a role tag
 * (First, Second or Warn) and five random characters. All notifications of one event therefore
 * share the prefix that NotificationGenerator.ResetAsync cancels by. Event details are serialized
 * into the notification's ExtendedData payload.
 */
using System;
using System.Collections.Generic;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Models.DeviceNotification;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Contracts.Services.Notification;
using FenraVel.Models.DeviceNotification;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components
{
    public class ReminderToNotification : IReminderToNotification
    {
        public const string ReminderNotificationIdBasePrefix = "Rem";

        /// <summary>
        /// Lead time for each fixed interval. Custom is computed separately and Unknown is rejected
        /// before lookup. Any other interval without an entry here, such as None, makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<ReminderInterval, TimeSpan> IntervalsWithTimespans;

        private readonly IDeviceNotificationService _notificationService;
        private readonly ISerializer _serializer;

        /// <summary>
        /// Public and mutable. Warning notifications fire this many minutes before the warning
        /// occurrence. The value is read on each call, so a change affects later warnings.
        /// </summary>
        public int NumberOfMinutesPriorForWarning = 20;

        static ReminderToNotification()
        {
            IntervalsWithTimespans = new Dictionary<ReminderInterval, TimeSpan>
                                     {
                                         {ReminderInterval.AtTimeOfEvent, new TimeSpan(0)},
                                         {ReminderInterval.MinPrior5, new TimeSpan(0, 5, 0)},
                                         {ReminderInterval.MinPrior10, new TimeSpan(0, 10, 0)},
                                         {ReminderInterval.MinPrior15, new TimeSpan(0, 15, 0)},
                                         {ReminderInterval.MinPrior20, new TimeSpan(0, 20, 0)},
                                         {ReminderInterval.MinPrior25, new TimeSpan(0, 25, 0)},
                                         {ReminderInterval.MinPrior30, new TimeSpan(0, 30, 0)},
                                         {ReminderInterval.HourPrior1, new TimeSpan(1, 0, 0)},
                                         {ReminderInterval.DayPrior1, new TimeSpan(1, 0, 0, 0)},
                                         {ReminderInterval.WeekPrior1, new TimeSpan(7, 0, 0, 0)}
                                     };
        }

        public ReminderToNotification(IDeviceNotificationService notificationService, ISerializer serializer)
        {
            _notificationService = notificationService;
            _serializer = serializer;
        }

        public void CreateNotificationForOccurrence(IReminderStrategy strategy, global::FenraVel.Models.Event.Event eventToProcess, 
                                                    DateTime occurrence, ReminderInterval interval, 
                                                    ReminderCustomInterval customInterval, bool isInsistentNotification, 
                                                    string notificationIdSuffix)
        {
            // Unknown is refused outright with ArgumentOutOfRangeException.
            if (interval == ReminderInterval.Unknown)
            {
                throw new ArgumentOutOfRangeException("interval", "Interval Type of 'Unknown' is not acceptable.");
            }

            var notificationPrefix = GenerateNotificationIdPrefix(eventToProcess.Id);

            DateTime notificationTime;
            if (interval == ReminderInterval.Custom)
            {
                // Custom lead time, with seconds always zero. For example, 1 day 2 hours 30
                // minutes before 10:00 on a Tuesday gives 07:30 on the Monday.
                notificationTime = occurrence - new TimeSpan(customInterval.Days, customInterval.Hours, customInterval.Minutes, 0);
            }
            else
            {
                // For example, MinPrior15 on a 10:00 occurrence gives 09:45, while AtTimeOfEvent
                // leaves it at 10:00.
                notificationTime = occurrence - IntervalsWithTimespans[interval];
            }

            var notificationTitleAndMessage = strategy.GenerateNotificationTitleAndMessage(interval, customInterval, eventToProcess);

            // The key becomes Rem-, five event-id characters, then -First or -Second;
            // GetNotificationDataForEventReminder then adds a random tail. The payload records the
            // occurrence itself, not the notification time.
            var notificationData = GetNotificationDataForEventReminder(eventToProcess, notificationPrefix + "-" + notificationIdSuffix, occurrence, isInsistentNotification);
            _notificationService.ScheduleNotificationAsync(notificationTime,
                notificationTitleAndMessage.Title, 
                notificationTitleAndMessage.Message, 
                notificationData);
        }

        public void CreateSyncWarningNotificationForOccurrence(IReminderStrategy strategy, global::FenraVel.Models.Event.Event eventToProcess, 
                                                               DateTime warningOccurrence, DateTime actualOccurrence, 
                                                               bool isInsistentNotification)
        {
            // With the default of 20 minutes, a warning occurrence at 18:00 is notified at 17:40.
            var notificationTime = warningOccurrence.AddMinutes(-NumberOfMinutesPriorForWarning);

            var notificationPrefix = GenerateNotificationIdPrefix(eventToProcess.Id);

            var notificationKey = notificationPrefix + "-Warn";
            var notificationTitleAndMessage = strategy.GenerateSyncWarningNotificationTitleAndMessage(eventToProcess);

            // The payload carries the actual occurrence the warning relates to, not the warning
            // time.
            var notificationData = GetNotificationDataForEventReminder(eventToProcess, notificationKey, actualOccurrence, isInsistentNotification);
            _notificationService.ScheduleNotificationAsync(notificationTime,
                notificationTitleAndMessage.Title,
                notificationTitleAndMessage.Message,
                notificationData);
        }

        /// <summary>
        /// Only the first five characters of the event GUID are used. Every key for one event, and
        /// the ResetAsync cancellation, share this exact prefix.
        /// </summary>
        public static string GenerateNotificationIdPrefix(Guid eventId)
        {
            return ReminderNotificationIdBasePrefix + "-" + eventId.ToString().Substring(0, 5);
        }

        public DeviceNotificationData GetNotificationDataForEventReminder(global::FenraVel.Models.Event.Event eventToProcess, string prefix, DateTime occursAt, bool isInsistentNotification)
        {
            var notificationData = new EventReminderNotificationData
                                   {
                                       EventId = eventToProcess.Id,
                                       MenuItem = eventToProcess.MenuItem,
                                       EventOccursAt = occursAt,
                                       FamilyId = eventToProcess.FamilyId,
                                       ChildId = eventToProcess.ChildId,
                                       CustomLabel = eventToProcess.CustomLabel,
                                       ExtendedActivityData = eventToProcess.ExtendedActivityData,
                                       EventType = eventToProcess.Type,
                                       RecurringEventIntervalStartMethod = eventToProcess.RecurringEventIntervalStartMethod
                                   };

            // A random five-character tail from a new GUID makes keys differ between calls that
            // pass the same prefix, such as repeated occurrences of one event with the First
            // suffix.
            return new DeviceNotificationData
                   {
                       Key = prefix + "-" + Guid.NewGuid().ToString().Substring(0, 5),
                       NotificationType = DeviceNotificationTypeEnum.EventReminder,
                       ExtendedData = _serializer.Serialize(notificationData),
                       IsInsistent = isInsistentNotification
                   };
        }
    }
}
