/*
 * Immutable payload carrying a single AppPurchaseLevelEnum value, fixed when the constructor runs.
 */
using FenraVel.Contracts.Enums;

namespace FenraVel.Common.PCL.Common.Messages
{
    public class SelectFamilyForFamilyIAPMessage
    {
        public AppPurchaseLevelEnum PurchaseLevel { get; }

        public SelectFamilyForFamilyIAPMessage(AppPurchaseLevelEnum purchaseLevel)
        {
            PurchaseLevel = purchaseLevel;
        }
    }
}
