/*
 * Extends the generic reminder store with a lookup of an event's reminder by event id.
 */
using System;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Store.Event.Contracts
{
    public interface IReminderStore: IEntityStore<Reminder>
    {
        Task<Reminder> GetReminderByEventIdAsync(Guid eventId);
    }
}
