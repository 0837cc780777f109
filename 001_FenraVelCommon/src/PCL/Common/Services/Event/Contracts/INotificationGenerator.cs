/*
 * Creates notifications for an event from its reminder using a supplied IReminderStrategy, and
 * resets them asynchronously by event id.
 */
using System;
using System.Threading.Tasks;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Contracts
{
    public interface INotificationGenerator
    {
        void CreateNotifications(FenraVel.Models.Event.Event eventToProcess, Reminder reminder,
            IReminderStrategy strategy);

        Task ResetAsync(Guid eventId);
    }
}
