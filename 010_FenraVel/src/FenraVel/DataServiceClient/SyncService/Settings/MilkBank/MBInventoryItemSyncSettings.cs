/*
 * Gives the base sync settings the set name "MBInventoryItems" and a query builder that returns
 * the context's MBInventoryItems query unchanged, with nothing expanded.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.MilkBank
{
    public class MBInventoryItemSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<MBInventoryItem>
    {
        public MBInventoryItemSyncSettings()
            : base("MBInventoryItems",

            delegate(FenraVelEntities c) { return c.MBInventoryItems; })
        { }	
    }
}
