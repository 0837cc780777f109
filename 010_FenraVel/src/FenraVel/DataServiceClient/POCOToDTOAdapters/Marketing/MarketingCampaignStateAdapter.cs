/*
 * Copies a user's marketing campaign state between the sync service entity and the app model,
 * converting every timestamp across time zones. Server values go to local time through
 * ToLocalTimeFromServerUtc, and model values go back through DateTime.ToUniversalTime. Unlike the
 * baby-care adapters, it implements the converter interface directly and has no base mapping to
 * call. Nullable timestamps are copied only when they hold a value.
 */
using FenraVel.Common.PCL.Contracts;
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.Models.Setting.Marketing;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.Marketing
{
    public class MarketingCampaignStateAdapter : IPOCOToDTOConverter<SyncService.MarketingCampaignState, Models.Setting.Marketing.MarketingCampaignState>
    {
        public void ToPOCO(SyncService.MarketingCampaignState fromValue, Models.Setting.Marketing.MarketingCampaignState toValue)
        {
            toValue.Id = fromValue.Id;
            toValue.UserId = fromValue.UserId;
            toValue.CampaignId = fromValue.CampaignId;
            toValue.CreatedOn = fromValue.CreatedOn.ToLocalTimeFromServerUtc();
            // A null server timestamp leaves the model's field untouched instead of clearing it.
            if (fromValue.ReadOn != null)
                toValue.ReadOn = fromValue.ReadOn.Value.ToLocalTimeFromServerUtc();
            if (fromValue.Button1TappedOn != null)
                toValue.Button1TappedOn = fromValue.Button1TappedOn.Value.ToLocalTimeFromServerUtc();
            if (fromValue.Button2TappedOn != null)
                toValue.Button2TappedOn = fromValue.Button2TappedOn.Value.ToLocalTimeFromServerUtc();
            if (fromValue.Button3TappedOn != null)
                toValue.Button3TappedOn = fromValue.Button3TappedOn.Value.ToLocalTimeFromServerUtc();
            if (fromValue.Button4TappedOn != null)
                toValue.Button4TappedOn = fromValue.Button4TappedOn.Value.ToLocalTimeFromServerUtc();
            if (fromValue.LastUpdatedOn != null)
                toValue.LastUpdatedOn = fromValue.LastUpdatedOn.Value.ToLocalTimeFromServerUtc();
        }

        /// <summary>
        /// The context parameter is never read; only the DTO is filled.
        /// </summary>
        public void ToDTO(MarketingCampaignState fromValue, SyncService.MarketingCampaignState toValue, SyncService.FenraVelEntities context)
        {
            toValue.Id = fromValue.Id;
            toValue.UserId = fromValue.UserId;
            toValue.CampaignId = fromValue.CampaignId;
            // ToUniversalTime treats a local or unspecified DateTime as local time, so on a UTC+2
            // device 10:00 local becomes 08:00 UTC.
            toValue.CreatedOn = fromValue.CreatedOn.ToUniversalTime();
            if (fromValue.Button1TappedOn != null)
                toValue.Button1TappedOn = fromValue.Button1TappedOn.Value.ToUniversalTime();
            if (fromValue.Button2TappedOn != null)
                toValue.Button2TappedOn = fromValue.Button2TappedOn.Value.ToUniversalTime();
            if (fromValue.Button3TappedOn != null)
                toValue.Button3TappedOn = fromValue.Button3TappedOn.Value.ToUniversalTime();
            if (fromValue.Button4TappedOn != null)
                toValue.Button4TappedOn = fromValue.Button4TappedOn.Value.ToUniversalTime();
            if (fromValue.ReadOn != null)
                toValue.ReadOn = fromValue.ReadOn.Value.ToUniversalTime();
            // LastUpdatedOn is a plain value on the model, so it is always written here, while
            // ToPOCO has to allow for a null server copy.
            toValue.LastUpdatedOn = fromValue.LastUpdatedOn.ToUniversalTime();
        }
    }
}
