using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.DailyActivity
{
    public class CryingSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<Crying>
    {
        /// <summary>
        /// Potential reasons and soothing techniques are expanded so each crying record arrives
        /// with its linked rows.
        /// </summary>
        public CryingSyncSettings()
            : base("Cryings",

            delegate(FenraVelEntities c) { return c.Cryings.Expand("CryingPotentialReasons").Expand("CryingSoothingTechniqueUseds"); })
        { }
    }
}
