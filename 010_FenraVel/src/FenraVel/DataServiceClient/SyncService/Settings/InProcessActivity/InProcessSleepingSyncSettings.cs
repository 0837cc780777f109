/*
 * Gives the in-process activity settings base, rather than the plain entity base, the set name
 * "InProcessSleepings" and an unexpanded InProcessSleepings query.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.InProcessActivity
{
    public class InProcessSleepingSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.InProcess.SyncInProcessActivitySettings<InProcessSleeping>
    {
        public InProcessSleepingSyncSettings()
            : base("InProcessSleepings",

            delegate(FenraVelEntities c) { return c.InProcessSleepings; })
        { }	
    }
}
