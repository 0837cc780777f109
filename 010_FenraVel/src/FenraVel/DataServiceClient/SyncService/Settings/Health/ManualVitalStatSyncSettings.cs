/*
 * Gives the base sync settings the set name "ManualVitalStats" and a query builder that reads
 * ManualVitalStats from the context with each record's VitalStat expanded.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.Health
{
    public class ManualVitalStatSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<ManualVitalStat>
    {
        public ManualVitalStatSyncSettings()
            : base("ManualVitalStats",

			delegate(FenraVelEntities c) { return c.ManualVitalStats.Expand("VitalStat"); })
        { }	
	}
}
