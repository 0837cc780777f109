/*
 * Holds the outcome of a buy-or-trial attempt: an enum outcome value plus the marketplace purchase
 * result, both freely settable.
 */
using FenraVel.Common.PCL.Contracts.Services.Marketplace;

namespace FenraVel.Common.PCL.ViewModels.Settings
{
    public class PurchaseOrStartTrialResult
    {
        public PurchaseOrStartTrialResultEnum Result { get; set; }
        public PurchaseResult PurchaseResult { get; set; }
    }
}
