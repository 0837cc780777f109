/*
 * Gives the in-process activity settings base, rather than the plain entity base, the set name
 * "InProcessBreastFeedings" and an unexpanded InProcessBreastFeedings query.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.InProcessActivity
{
    public class InProcessBreastFeedingSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.InProcess.SyncInProcessActivitySettings<InProcessBreastFeeding>
    {
        public InProcessBreastFeedingSyncSettings()
            : base("InProcessBreastFeedings",

            delegate(FenraVelEntities c) { return c.InProcessBreastFeedings; })
        { }	
    }
}
