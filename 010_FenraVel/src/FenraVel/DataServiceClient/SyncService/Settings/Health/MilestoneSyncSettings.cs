/*
 * Gives the base sync settings the set name "Milestones" and a query builder that returns the
 * context's Milestones query with nothing expanded.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.Health
{
    public class MilestoneSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<Milestone>
    {
        public MilestoneSyncSettings()
            : base("Milestones",

            delegate(FenraVelEntities c) { return c.Milestones; })
        { }	
    }
}
