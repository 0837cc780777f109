/*
 * Gives the base sync settings the set name "NailClippings" and a query builder that returns the
 * context's NailClippings query unchanged, with nothing expanded.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.BabyCare
{
    public class NailClippingSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<NailClipping>
    {
        public NailClippingSyncSettings()
            : base("NailClippings",

            delegate(FenraVelEntities c) { return c.NailClippings; })
        { }	
    }
}
