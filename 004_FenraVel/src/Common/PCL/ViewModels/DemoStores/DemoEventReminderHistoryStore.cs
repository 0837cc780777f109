using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.Services;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.ViewModels.DemoStores
{
    //I don't need to override these methods because the primary abstraction of EntityStore does the work for me!
    public class DemoEventReminderHistoryStore : DemoEntityStore<EventReminderHistory>, IEventReminderHistoryStore
    {
        public Task DeleteEventReminderHistoryByEventIdAsync(Guid eventId)
        {
            return DeleteAsync(h => h.EventId == eventId);
        }

        public async Task<EventReminderHistory> GetEventReminderHistoryByEventIdAsync(Guid eventId)
        {
            // The outer await gets the filtered stream and FirstOrDefaultAsync takes its first
            // match; with no match the result is null.
            var reminder = await (await LoadAsync(r => r.EventId == eventId).ConfigureAwait(false)).FirstOrDefaultAsync();
            return reminder;
        }
    }
}
