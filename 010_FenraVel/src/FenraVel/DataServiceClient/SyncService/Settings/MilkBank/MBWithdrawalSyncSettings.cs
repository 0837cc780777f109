/*
 * Gives the base sync settings the set name "MBWithdrawals" and a query builder whose
 * comma-separated Expand loads MBWithdrawalIndividualItems and MBWithdrawalBulkItems with each
 * withdrawal.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.MilkBank
{
    public class MBWithdrawalSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<MBWithdrawal>
    {
        public MBWithdrawalSyncSettings()
            : base("MBWithdrawals",

            delegate(FenraVelEntities c) { return c.MBWithdrawals.Expand("MBWithdrawalIndividualItems,MBWithdrawalBulkItems"); })
        { }	
    }
}
