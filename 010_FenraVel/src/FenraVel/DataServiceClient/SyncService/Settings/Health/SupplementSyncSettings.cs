/*
 * Gives the base sync settings the set name "Supplements" and a query builder whose
 * comma-separated Expand loads SupplementUsages and SupplementReactions with each Supplement.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.Health
{
    public class SupplementSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<Supplement>
    {
        public SupplementSyncSettings()
            : base("Supplements",

            delegate(FenraVelEntities c) { return c.Supplements.Expand("SupplementUsages,SupplementReactions"); })
        { }	
    }
}
