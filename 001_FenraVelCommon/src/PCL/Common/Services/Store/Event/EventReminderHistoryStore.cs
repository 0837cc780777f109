/*
 * Stores reminder history records, one record per event, on the generic file-backed global entity
 * store. The PreSave override first deletes any stored history with the same EventId, so the
 * record being saved replaces the old one.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Store.Event
{
    public class EventReminderHistoryStore : GlobalEntityStore<EventReminderHistory>, IEventReminderHistoryStore
    {
        public EventReminderHistoryStore(IFileStore fileStore)
            : base(fileStore, true)
        {
        }

        public async Task<EventReminderHistory> GetEventReminderHistoryByEventIdAsync(Guid eventId)
        {
            // Takes the first record whose EventId matches, or null when none does.
            return await (await LoadAsync(r => r.EventId == eventId).ConfigureAwait(false)).FirstOrDefaultAsync();
        }

        /// <summary>
        /// The doNotStoreSyncRecord flag is not used here; only the EventId of the incoming history
        /// matters.
        /// </summary>
        public override async Task PreSave(EventReminderHistory history, bool doNotStoreSyncRecord)
        {
            // Delete anything saved
            await DeleteEventReminderHistoryByEventIdAsync(history.EventId)
                .ConfigureAwait(false);
        }

        public virtual Task DeleteEventReminderHistoryByEventIdAsync(Guid eventId)
        {
            return DeleteAsync(h => h.EventId == eventId);
        }
    }
}
