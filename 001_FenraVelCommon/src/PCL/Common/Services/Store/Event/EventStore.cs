/*
 * Stores events on the generic file-backed global entity store. Deleting an event also clears its
 * related data. Its pending notifications are reset first, then its reminder history and reminders
 * are removed, and the event itself is deleted last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Store.Event
{
    public class EventStore : GlobalEntityStore<FenraVel.Models.Event.Event>, IEventStore
    {
        private readonly IEntityStore<Reminder> _reminderStore;
        private readonly IEntityStore<EventReminderHistory> _reminderHistoryStore;
        private readonly INotificationGenerator _notificationGenerator;

        public EventStore(IFileStore fileStore, 
                          IEntityStore<Reminder> reminderStore,
                          IEntityStore<EventReminderHistory> reminderHistoryStore,
                          INotificationGenerator notificationGenerator)
            : base(fileStore)
        {
            _reminderStore = reminderStore;
            _reminderHistoryStore = reminderHistoryStore;
            _notificationGenerator = notificationGenerator;
        }

        public async Task<IList<FenraVel.Models.Event.Event>> GetAllEventsAsync()
        {
            var result = await LoadAllAsync().ConfigureAwait(false);
            // Turns the observable from LoadAllAsync into a list, waiting until every event has
            // been produced.
            return result.ToEnumerable().ToList();
        }


        /// <summary>
        /// The steps run one after another. If one throws, the later steps are skipped and the
        /// event record stays stored, so the deletion can be run again.
        /// </summary>
        public async Task DeleteEventAndRelatedItemsAsync(Guid eventId)
        {
            await _notificationGenerator.ResetAsync(eventId)
                .ConfigureAwait(false);
            // Removes all history records for the event through the injected store, not through a
            // typed helper.
            await _reminderHistoryStore.DeleteAsync(h => h.EventId == eventId)
                .ConfigureAwait(false);
            await _reminderStore.DeleteAsync(r => r.EventId == eventId)
                .ConfigureAwait(false);
            // Removes the event itself by its id, only after its dependents have been cleared.
            await DeleteAsync(eventId)
                .ConfigureAwait(false);
        }
    }
}
