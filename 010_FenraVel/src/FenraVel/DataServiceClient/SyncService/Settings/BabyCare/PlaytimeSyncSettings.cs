/*
 * Gives the base sync settings the set name "Playtimes" and a query builder that reads Playtimes
 * from the context with PlaytimeTypes expanded inline.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.BabyCare
{
    public class PlaytimeSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<Playtime>
    {
        public PlaytimeSyncSettings()
            : base("Playtimes",

            delegate(FenraVelEntities c) { return c.Playtimes.Expand("PlaytimeTypes"); })
        { }	
    }
}
