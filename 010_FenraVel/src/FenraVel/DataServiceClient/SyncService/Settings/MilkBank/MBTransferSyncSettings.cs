/*
 * Gives the base sync settings the set name "MBTransfers" and a query builder whose
 * comma-separated Expand loads MBTransferFullItems and MBTransferPartialItems with each transfer.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.MilkBank
{
    public class MBTransferSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<MBTransfer>
    {
        public MBTransferSyncSettings()
            : base("MBTransfers",

            delegate(FenraVelEntities c) { return c.MBTransfers.Expand("MBTransferFullItems,MBTransferPartialItems"); })
        { }	
    }
}
