/*
 * Gives the base sync settings the set name "SolidFoodFeedings" and a query builder whose
 * comma-separated Expand loads SolidFoodFeedingReactions and SolidFoodFeedingTypesOfFoods
 * alongside each SolidFoodFeeding.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.DailyActivity
{
    public class SolidFoodFeedingSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<SolidFoodFeeding>
    {
        public SolidFoodFeedingSyncSettings()
            : base("SolidFoodFeedings",

            delegate(FenraVelEntities c) { return c.SolidFoodFeedings.Expand("SolidFoodFeedingReactions,SolidFoodFeedingTypesOfFoods"); })
        { }	
    }
}
