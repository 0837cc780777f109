/*
 * Extends the generic entity store for EventReminderHistory with lookup and deletion by event id.
 */
using System;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Store.Event.Contracts
{
    public interface IEventReminderHistoryStore: IEntityStore<EventReminderHistory>
    {
        Task DeleteEventReminderHistoryByEventIdAsync(Guid eventId);

        Task<EventReminderHistory> GetEventReminderHistoryByEventIdAsync(Guid eventId);
    }
}
