/*
 * Gives the base sync settings the set name "OralCares" and a query builder that returns the
 * context's OralCares query with nothing expanded.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.BabyCare
{
    public class OralCareSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<OralCare>
    {
        public OralCareSyncSettings()
            : base("OralCares",

            delegate(FenraVelEntities c) { return c.OralCares; })
        { }	
    }
}
