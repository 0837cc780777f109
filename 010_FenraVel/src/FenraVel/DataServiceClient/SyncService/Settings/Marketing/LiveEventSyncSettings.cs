/*
 * Gives the base sync settings the set name "LiveEvents" and a query builder that returns the
 * context's LiveEvents query with nothing expanded.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.Marketing
{
    public class LiveEventSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<LiveEvent>
    {
        public LiveEventSyncSettings()
            : base("LiveEvents",

            delegate(FenraVelEntities c) { return c.LiveEvents; })
        { }	
    }
}
