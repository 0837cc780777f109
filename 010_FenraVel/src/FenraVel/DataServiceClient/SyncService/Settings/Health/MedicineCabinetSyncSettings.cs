/*
 * Gives the base sync settings the set name "MedicineCabinets" and a query builder that returns
 * the context's MedicineCabinets query unchanged, with nothing expanded.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.Health
{
    public class MedicineCabinetSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<MedicineCabinet>
    {
        public MedicineCabinetSyncSettings()
            : base("MedicineCabinets",

            delegate(FenraVelEntities c) { return c.MedicineCabinets; })
        { }	
    }
}
