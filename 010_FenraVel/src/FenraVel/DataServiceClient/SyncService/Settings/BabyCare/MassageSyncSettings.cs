/*
 * Gives the base sync settings the set name "Massages" and a query builder that reads Massages
 * from the context with MassageProductUsages expanded inline.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.BabyCare
{
    public class MassageSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<Massage>
    {
        public MassageSyncSettings()
            : base("Massages",

            delegate(FenraVelEntities c) { return c.Massages.Expand("MassageProductUsages"); })
        { }	
    }
}
