/*
 * Declares an internal contract for a campaign identified by a Guid that can check its validity
 * and produce a MarketingMessage.
 */
using System;
using FenraVel.Models.Setting.Marketing;

namespace FenraVel.Common.PCL.Common.Services.Marketing.Contracts
{
    interface IMarketingCampaign
    {
        Guid CampaignId { get; }
        bool CheckIfValid();
        MarketingMessage GenerateMessage();
    }
}
