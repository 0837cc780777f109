/*
 * Gives the base sync settings the set name "Pumpings" and a query builder that returns the
 * context's Pumpings query with nothing expanded.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.DailyActivity
{
    public class PumpingSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<Pumping>
    {
        public PumpingSyncSettings()
            : base("Pumpings",

            delegate(FenraVelEntities c) { return c.Pumpings; })
        { }	
    }
}
