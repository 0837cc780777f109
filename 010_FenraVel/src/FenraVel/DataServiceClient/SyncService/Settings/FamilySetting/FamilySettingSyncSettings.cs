/*
 * Gives the base sync settings the set name "FamilySettings" and an unexpanded FamilySettings
 * query; the entity type is fully qualified because, inside the Settings.FamilySetting namespace,
 * a bare FamilySetting would resolve to that namespace.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.FamilySetting
{
    public class FamilySettingSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<FenraVel.DataServiceClient.SyncService.FamilySetting>
    {
        public FamilySettingSyncSettings()
            : base("FamilySettings",

            delegate(FenraVelEntities c) { return c.FamilySettings; })
        { }	
    }
}
