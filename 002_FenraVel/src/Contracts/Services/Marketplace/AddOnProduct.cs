/*
 * Describes one purchasable add-on: its purchase level, store code, display text, prices as text
 * and decimal, trial state, and pending status.
 */
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Contracts.Enums;

namespace FenraVel.Contracts.Services.Marketplace
{
    public class AddOnProduct
    {
        public AppPurchaseLevelEnum AppPurchaseLevelEnum { get; set; }
        public string StoreCode { get; set; }
        public string Name { get; set; }
        public string Detail { get; set; }
        public string Price { get; set; }
        public decimal PriceAsDecimal { get; set; }

        /// <summary>
        /// Each price figure comes as a display string and a decimal twin, set independently;
        /// nothing here ties the two together.
        /// </summary>
        public string CalculatedPriceBeforeDiscount { get; set; }
        public decimal CalculatedPriceBeforeDiscountAsDecimal { get; set; }

        public string CalculatedValue { get; set; }
        public decimal CalculatedValueAsDecimal { get; set; }

        public bool IsTrialAllowed { get; set; }
        
        public TrialStateEnum TrialState { get; set; }
        public int TrialDaysRemaining { get; set; }

        /// <summary>
        /// Holds the store's own product object, untyped, so callers must cast it to use it.
        /// </summary>
        public object PlatformSpecificProduct { get; set; }

        public bool IsTransactionPending { get; set; }
    }
}
