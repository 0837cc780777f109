/*
 * Gives the base sync settings the set name "Outdoors" and a query builder that reads Outdoors
 * from the context with OutdoorCarriers expanded inline.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.BabyCare
{
    public class OutdoorSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<Outdoor>
    {
        public OutdoorSyncSettings()
            : base("Outdoors",

            delegate(FenraVelEntities c) { return c.Outdoors.Expand("OutdoorCarriers"); })
        { }	
    }
}
