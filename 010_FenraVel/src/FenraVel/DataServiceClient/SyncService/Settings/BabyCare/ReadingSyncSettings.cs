/*
 * Gives the base sync settings the set name "Readings" and a query builder that reads Readings
 * from the context with ReadingBooks expanded.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.BabyCare
{
    public class ReadingSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<Reading>
    {
        public ReadingSyncSettings()
            : base("Readings",

            delegate(FenraVelEntities c) { return c.Readings.Expand("ReadingBooks"); })
        { }	
    }
}
