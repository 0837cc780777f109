/*
 * Places an upgrade offer can come from, such as the options page, a pop-up, an ad, onboarding, or
 * the Activities150 to Activities450 entries.
 */
namespace FenraVel.Common.PCL.ViewModels.Settings.AppStore
{
    public enum UpgradeOfferSourceEnum
    {
        UpgradeOptionsPage,
        PopUp,
        FeatureAction,
        Glance,
        Toolbar,
        Ad,
        Onboarding,
        Activities150,
        Activities250,
        Activities350,
        Activities450,
        AppOpenAdMessage,
        MarketingMessage
    }
}
