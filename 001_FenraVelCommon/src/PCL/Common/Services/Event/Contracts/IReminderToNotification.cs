/*
 * Turns single occurrence times into notifications, using a strategy to build the text. Regular
 * notifications carry the interval, custom interval, insistence flag and id suffix. Sync warnings
 * carry both the warning time and the actual occurrence.
 */
using System;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Contracts
{
    public interface IReminderToNotification
    {
        void CreateNotificationForOccurrence(IReminderStrategy strategy, FenraVel.Models.Event.Event eventToProcess, 
            DateTime occurrence, ReminderInterval interval, ReminderCustomInterval customInterval, bool isInsistentNotification, string notificationIdSuffix);

        void CreateSyncWarningNotificationForOccurrence(IReminderStrategy strategy, FenraVel.Models.Event.Event eventToProcess,
            DateTime warningOccurrence, DateTime actualOccurrence, bool isInsistentNotification);
    }
}
