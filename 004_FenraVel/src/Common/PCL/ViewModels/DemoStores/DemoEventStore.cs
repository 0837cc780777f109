/*
 * Serves Event entities from the inherited in-memory list and adds the event-specific store calls
 * on top of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.Services;
using FenraVel.Models.Setting;

namespace FenraVel.Common.PCL.ViewModels.DemoStores
{
    public class DemoEventStore : DemoEntityStore<global::FenraVel.Models.Event.Event>, IEventStore
    {
        /// <summary>
        /// ToEnumerable drains the observable from LoadAllAsync into a new list, so the caller gets
        /// its own snapshot and changing it leaves the store's list alone.
        /// </summary>
        public async Task<IList<global::FenraVel.Models.Event.Event>> GetAllEventsAsync()
        {
            return (await LoadAllAsync().ConfigureAwait(false)).ToEnumerable().ToList();
        }

        public async Task DeleteEventAndRelatedItemsAsync(Guid eventId)
        {
            //call the delete on the row record
            await DeleteAsync(eventId).ConfigureAwait(false);
        }
    }
}
