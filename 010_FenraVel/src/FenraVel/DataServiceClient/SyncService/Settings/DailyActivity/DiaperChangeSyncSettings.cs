/*
 * Gives the base sync settings the set name "DiaperChanges" and a query builder that returns the
 * context's DiaperChanges query unchanged, with nothing expanded.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.DailyActivity
{
    public class DiaperChangeSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<DiaperChange>
    {
        public DiaperChangeSyncSettings()
            : base("DiaperChanges",

            delegate(FenraVelEntities c) { return c.DiaperChanges; })
        { }	
    }
}
