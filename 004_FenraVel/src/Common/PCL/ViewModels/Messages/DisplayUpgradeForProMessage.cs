/*
 * Asks for the pro upgrade offer to be shown. It records which UpgradeOfferSourceEnum value
 * triggered the request.
 */
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DisplayUpgradeForProMessage
    {
        public UpgradeOfferSourceEnum UpgradeOfferSource { get; }

        public DisplayUpgradeForProMessage(UpgradeOfferSourceEnum upgradeOfferSource)
        {
            UpgradeOfferSource = upgradeOfferSource;
        }
    }
}
