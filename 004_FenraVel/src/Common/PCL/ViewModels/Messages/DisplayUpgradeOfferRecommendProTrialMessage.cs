/*
 * Holds no data; sending it is itself the request to subscribers.
 */
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DisplayUpgradeOfferRecommendProTrialMessage
    {
        public DisplayUpgradeOfferRecommendProTrialMessage()
        {
        }
    }
}
