/*
 * Kinds of upgrade offer; Unknown is listed first, so it is zero and the default of an unset
 * field.
 */
namespace FenraVel.Common.PCL.ViewModels.Settings.AppStore
{
    public enum UpgradeOfferTypeEnum
    {
        Unknown,
        ProductDetailsNonPro,
        ProductDetailsPro,
        ProductDetailsProFamily,
        UpsellFromNonProProduct,
        UpsellFromPro,
        ProTrial,
        RecommendProTrial,
        ProTrialExpired
    }
}
