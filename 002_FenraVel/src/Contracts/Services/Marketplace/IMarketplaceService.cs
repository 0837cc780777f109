/*
 * Store operations: app review, listing and buying add-ons, price localization, and reading or
 * deleting recorded store purchases.
 */
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenraVel.Contracts.Services.Marketplace
{
    public interface IMarketplaceService
    {
        void ReviewApp();

        Task<IList<AddOnProduct>> GetAvailableAddOns();

        Task<PurchaseResult> PurchaseAddOn(AddOnProduct addOnProduct);

        /// <summary>
        /// Formats a decimal price as a local string, synchronously unlike the store queries.
        /// </summary>
        string LocalizePrice(decimal price);

        Task<List<PurchaseResultFromQuery>> GetAppStorePurchases();

        /// <summary>
        /// Takes the transaction id of an existing store purchase.
        /// </summary>
        Task DeleteAppStorePurchase(string existingTransactionId);
    }
}
