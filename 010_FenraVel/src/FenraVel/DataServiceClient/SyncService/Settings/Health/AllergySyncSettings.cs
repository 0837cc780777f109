/*
 * Gives the base sync settings the set name "Allergies" and a query builder that returns the
 * context's Allergies query with nothing expanded.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.Health
{
    public class AllergySyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<Allergy>
    {
        public AllergySyncSettings()
            : base("Allergies",

            delegate(FenraVelEntities c) { return c.Allergies; })
        { }	
    }
}
