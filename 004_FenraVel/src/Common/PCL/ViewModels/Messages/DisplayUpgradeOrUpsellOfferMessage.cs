/*
 * Carries either an upgrade offer or an add-on upsell, depending on which constructor built it.
 * The single-argument constructor sets only UpgradeOfferViewModel. The two-argument one sets
 * PurchaseAddOnsViewModel and OfferType and leaves UpgradeOfferViewModel null. Receivers can
 * therefore tell the two cases apart by checking which view model is non-null.
 */
using FenraVel.Common.PCL.ViewModels.Settings;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DisplayUpgradeOrUpsellOfferMessage
    {
        public PurchaseAddOnsViewModel PurchaseAddOnsViewModel { get; }
        public UpgradeOfferTypeEnum OfferType { get; }
        public UpgradeOfferViewModel UpgradeOfferViewModel { get; }

        public DisplayUpgradeOrUpsellOfferMessage(UpgradeOfferViewModel upgradeOfferViewModel)
        {
            UpgradeOfferViewModel = upgradeOfferViewModel;
        }

        public DisplayUpgradeOrUpsellOfferMessage(PurchaseAddOnsViewModel purchaseAddOnsViewModel, UpgradeOfferTypeEnum offerType)
        {
            PurchaseAddOnsViewModel = purchaseAddOnsViewModel;
            OfferType = offerType;
        }
    }
}
