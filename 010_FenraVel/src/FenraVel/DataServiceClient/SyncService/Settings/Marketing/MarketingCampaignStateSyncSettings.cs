/*
 * Gives the base sync settings the set name "MarketingCampaignStates" and a query builder that
 * returns the context's MarketingCampaignStates query unchanged, with no related entities
 * expanded.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.Marketing
{
    public class MarketingCampaignStateSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<MarketingCampaignState>
    {
        public MarketingCampaignStateSyncSettings()
            : base("MarketingCampaignStates",

            delegate(FenraVelEntities c) { return c.MarketingCampaignStates; })
        { }	
    }
}
