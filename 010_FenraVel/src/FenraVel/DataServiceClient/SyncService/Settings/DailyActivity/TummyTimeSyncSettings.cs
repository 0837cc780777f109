using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.DailyActivity
{
    public class TummyTimeSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<TummyTime>
    {
        /// <summary>
        /// Tummy time records sync from the TummyTimes set, with no related entities expanded.
        /// </summary>
        public TummyTimeSyncSettings()
            : base("TummyTimes",

            delegate(FenraVelEntities c) { return c.TummyTimes; })
        { }
    }
}
