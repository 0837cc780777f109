/*
 * Gives the base sync settings the set name "ManualVaccines" and a query builder whose slash path
 * expands ManualVaccineVaccinations and, nested under each one, its Vaccination.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.Health
{
    public class ManualVaccineSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<ManualVaccine>
    {
        public ManualVaccineSyncSettings()
            : base("ManualVaccines",

			delegate(FenraVelEntities c) { return c.ManualVaccines.Expand("ManualVaccineVaccinations/Vaccination"); })
        { }	
	}
}
