/*
 * Gives the base sync settings the set name "BathTimes" and a query builder that reads BathTimes
 * from the context with BathTimeProductUsages expanded inline.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.BabyCare
{
    public class BathTimeSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<BathTime>
    {
        public BathTimeSyncSettings()
            : base("BathTimes",

            delegate(FenraVelEntities c) { return c.BathTimes.Expand("BathTimeProductUsages"); })
        { }	
    }
}
