/*
 * Gives the base sync settings the set name "BottleFeedings" and a query builder whose
 * comma-separated Expand pulls in both BottleFeedingReactions and BottleFeedingContents with each
 * BottleFeeding.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.DailyActivity
{
    public class BottleFeedingSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<BottleFeeding>
    {
        public BottleFeedingSyncSettings()
            : base("BottleFeedings",

            delegate(FenraVelEntities c) { return c.BottleFeedings.Expand("BottleFeedingReactions,BottleFeedingContents"); })
        { }	
    }
}
