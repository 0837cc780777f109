/*
 * Stores reminders on the generic file-backed global entity store and adds a lookup by event id.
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
    public class ReminderStore : GlobalEntityStore<Reminder>, IReminderStore
    {
        public ReminderStore(IFileStore fileStore)
            : base(fileStore, true)
        {
        }

        /// <summary>
        /// Returns the first reminder whose EventId matches, or null when there is none.
        /// </summary>
        public virtual async Task<Reminder> GetReminderByEventIdAsync(Guid eventId)
        {
            return await (await LoadAsync(r => r.EventId == eventId).ConfigureAwait(false)).FirstOrDefaultAsync();
        }
    }
}
