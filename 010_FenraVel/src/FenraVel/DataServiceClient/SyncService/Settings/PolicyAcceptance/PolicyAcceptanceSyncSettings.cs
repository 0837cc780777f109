/*
 * Gives the base sync settings the set name "PolicyAcceptances" and an unexpanded
 * PolicyAcceptances query; the entity type is fully qualified because, inside the
 * Settings.PolicyAcceptance namespace, a bare PolicyAcceptance would name that namespace.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.PolicyAcceptance
{
    public class PolicyAcceptanceSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<FenraVel.DataServiceClient.SyncService.PolicyAcceptance>
    {
        public PolicyAcceptanceSyncSettings()
            : base("PolicyAcceptances",

            delegate(FenraVelEntities c) { return c.PolicyAcceptances; })
        { }	
    }
}
