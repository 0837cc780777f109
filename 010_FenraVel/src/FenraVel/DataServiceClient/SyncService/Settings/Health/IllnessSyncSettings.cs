/*
 * Gives the base sync settings the set name "Illnesses" and a query builder whose two chained
 * Expand calls add IllnessMedicationUsages and IllnessConditions.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.Health
{
    public class IllnessSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<Illness>
    {
        public IllnessSyncSettings()
            : base("Illnesses",

            delegate(FenraVelEntities c) { return c.Illnesses.Expand("IllnessMedicationUsages").Expand("IllnessConditions"); })
        { }	
    }
}
