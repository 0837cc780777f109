/*
 * Produces the NotificationTitleAndMessage for a reminder interval and custom interval on a given
 * event, plus a separate pair for sync warnings. IReminderStrategy declares the same two
 * signatures.
 */
using FenraVel.Common.PCL.Common.Services.Event.Components;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Contracts
{
    public interface INotificationTitleAndMessageGenerator
    {
        NotificationTitleAndMessage GenerateNotificationTitleAndMessage(ReminderInterval interval,
            ReminderCustomInterval customInterval, FenraVel.Models.Event.Event eventToProcess);

        NotificationTitleAndMessage GenerateSyncWarningNotificationTitleAndMessage(FenraVel.Models.Event.Event eventToProcess);
    }
}
