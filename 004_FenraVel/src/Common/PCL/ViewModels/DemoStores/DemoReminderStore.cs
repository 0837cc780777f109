/*
 * Finds the reminder linked to an event id by filtering the base store's records.
 */
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Models.Event;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.ViewModels.DemoStores
{
    public class DemoReminderStore : DemoEntityStore<Reminder>, IReminderStore
    {
        #region Public Methods
        public async Task<Reminder> GetReminderByEventIdAsync(Guid eventId)
        {
            // Yields the first match, or null when no reminder has that EventId.
            return await (await this.LoadAsync(r => r.EventId == eventId)
                .ConfigureAwait(false)).FirstOrDefaultAsync();
        }
        #endregion
    }
}
