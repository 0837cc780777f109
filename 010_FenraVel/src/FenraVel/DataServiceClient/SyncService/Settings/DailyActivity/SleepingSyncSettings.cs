/*
 * Gives the base sync settings the set name "Sleepings" and a query builder whose slash path
 * expands SleepingInterruptions and, nested under them, SleepingInterruptionReasons.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.DailyActivity
{
    public class SleepingSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<Sleeping>
    {
        public SleepingSyncSettings()
            : base("Sleepings",

            delegate(FenraVelEntities c) { return c.Sleepings.Expand("SleepingInterruptions/SleepingInterruptionReasons"); })
        { }	
    }
}
