/*
 * Result of a purchase attempt: receipt, payment id, the product bought, and whether the
 * transaction is still pending.
 */
using FenraVel.Contracts.Services.Marketplace;

namespace FenraVel.Common.PCL.Contracts.Services.Marketplace
{
    public class PurchaseResult
    {
        public string Receipt { get; set; }
        public string PaymentId { get; set; }        

        public AddOnProduct AddOnProduct { get; set; }

        public bool IsTransactionPending { get; set; }
    }
}
