/*
 * Outcomes of a purchase or trial start; Error is zero, so it is the default.
 */
namespace FenraVel.Common.PCL.ViewModels.Settings
{
    public enum PurchaseOrStartTrialResultEnum
    {
        Error,
        TrialStarted,
        PurchaseSuccessful,
        PurchaseFailed,
        TrialNotStarted,
        TransactionIsPending,
        PresentUpsellOffer
    }
}
