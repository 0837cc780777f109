/*
 * Reports a completed purchase, carrying the resulting purchase level, which is fixed at
 * construction.
 */
using FenraVel.Contracts.Enums;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DisplayPurchaseCompleteMessage
    {
        public AppPurchaseLevelEnum PurchaseLevel { get; }

        public DisplayPurchaseCompleteMessage(AppPurchaseLevelEnum purchaseLevel)
        {
            PurchaseLevel = purchaseLevel;
        }
    }
}
