/*
 * Extends the generic event store with a read of all events and a delete that also removes related
 * items.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Store.Event.Contracts
{
    public interface IEventStore : IEntityStore<FenraVel.Models.Event.Event>
    {
        Task<IList<FenraVel.Models.Event.Event>> GetAllEventsAsync();

        Task DeleteEventAndRelatedItemsAsync(Guid eventId);
    }
}
