/*
 * Gives the base sync settings the set name "DoctorVisits" and a query builder whose chained
 * Expand calls add DoctorVisitPrescriptions, DoctorVisitVaccines with their nested Vaccination,
 * and VitalStat.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.Health
{
    public class DoctorVisitSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<DoctorVisit>
    {
        public DoctorVisitSyncSettings()
            : base("DoctorVisits",

            delegate(FenraVelEntities c) { return c.DoctorVisits.Expand("DoctorVisitPrescriptions").Expand("DoctorVisitVaccines/Vaccination").Expand("VitalStat"); })
        { }
    }
}
