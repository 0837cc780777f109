/*
 * Gives the base sync settings the set name "BreastFeedings" and a query builder whose slash path
 * expands BreastFeedingIntervals and, nested under them, BreastFeedingIntervalStopReasons.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.DailyActivity
{
    public class BreastFeedingSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<BreastFeeding>
    {
        public BreastFeedingSyncSettings()
            : base("BreastFeedings",

            delegate(FenraVelEntities c) { return c.BreastFeedings.Expand("BreastFeedingIntervals/BreastFeedingIntervalStopReasons"); })
        { }	
    }
}
