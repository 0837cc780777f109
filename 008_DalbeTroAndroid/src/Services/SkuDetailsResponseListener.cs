/*
 * Turns the billing library's SKU-details callback into a list of AddOnProduct for a waiting task.
 * On an OK code it stores the first product's price on the service and queries current in-app
 * purchases to find pending ones. It then maps every product, adding the service's purchase level
 * and a pending flag. A non-OK code or any exception faults the task with a
 * MarketplaceServiceException. ClearTcs drops the service, client and task once the task is
 * completed.
 */
using Android.BillingClient.Api;
using GooglePlaySkuDetails = Android.BillingClient.Api.SkuDetails;
using System.Collections.Generic;
using System.Linq;
using FenraVel;
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Marketplace;
using System.Threading.Tasks;
using Java.Lang;
using System;

namespace DalbeTro.Android.Services
{
    public class SkuDetailsResponseListener : Java.Lang.Object, ISkuDetailsResponseListener
    {
        private MarketplaceService2 _service;
        private BillingClient _billingClient;
        private TaskCompletionSource<IList<AddOnProduct>> _tcs;

        public SkuDetailsResponseListener(MarketplaceService2 service, BillingClient billingClient, TaskCompletionSource<IList<AddOnProduct>> tcs)
        {
            _service = service;
            _billingClient = billingClient;
            _tcs = tcs;
        }

        public void OnSkuDetailsResponse(BillingResult result, IList<GooglePlaySkuDetails> products)
        {
            if (result.ResponseCode != BillingResponseCode.Ok)
            {
                _tcs?.TrySetException(new MarketplaceServiceException($"OnSkuDetailsResponse | ResponseCode : {result.ResponseCode} | Message : {result.DebugMessage}", null, string.Empty));
                ClearTcs();
                return;
            }

            IList<AddOnProduct> addOnProducts;
            try
            {
                // After ClearTcs the service is null, so a repeated callback returns here without
                // touching the task.
                if (_service == null)
                {
                    return;
                }

                // add first product formatted price
                if (products.Count > 0)
                {
                    _service.FirstProductFormattedPrice = products[0].Price;
                }

                // get pending purchases
                var pendingProductCodes = new Dictionary<string, Purchase>();
                try
                {
                    var purchasesResult = _billingClient.QueryPurchases(BillingClient.SkuType.Inapp);
                    if (purchasesResult.ResponseCode == (int)BillingResponseCode.Ok && purchasesResult.PurchasesList != null)
                    {
                        foreach (var purchase in purchasesResult.PurchasesList)
                        {
                            if (purchase.PurchaseState == PurchaseState.Pending)
                            {
                                // Keyed by SKU, so a second pending purchase with the same SKU
                                // makes Add throw, and the task ends up faulted.
                                pendingProductCodes.Add(purchase.Sku, purchase);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    GlobalServices.Analytics.TrackError(ex, "GetAppPurchaseLevel", "_billingClient.QueryPurchases(SkuType.Inapp)");
                    // The error is tracked here first; the outer catch then wraps this exception
                    // again before faulting the task.
                    throw new MarketplaceServiceException(ex.Message, ex, string.Empty);
                }

                // convert products to IList<AddOnProduct>
                addOnProducts = products.Select(product =>
                {
                    // Set once per product, so the service keeps the currency of the last product
                    // in the list.
                    _service.CurrencyCode = product.PriceCurrencyCode;
                    // PriceAmountMicros of 1990000 gives a PriceAsDecimal of 1.99; the decimal
                    // division keeps it exact.
                    return new AddOnProduct
                    {
                        Name = product.Title,
                        Detail = product.Description,
                        Price = product.Price,
                        PriceAsDecimal = (decimal)product.PriceAmountMicros / (decimal)1000000,
                        AppPurchaseLevelEnum = _service.GetPurchaseLevelForProductCode(product.Sku),
                        StoreCode = product.Sku,
                        PlatformSpecificProduct = product,
                        IsTransactionPending = pendingProductCodes.ContainsKey(product.Sku)
                    };
                }).ToList();
            }
            catch (System.Exception ex)
            {
                _tcs?.TrySetException(new MarketplaceServiceException(ex.Message, ex, string.Empty));
                ClearTcs();
                return;
            }

            _tcs?.TrySetResult(addOnProducts);
            ClearTcs();
        }

        public void ClearTcs()
        {
            _service = null;
            _billingClient = null;
            _tcs = null;
        }
    }
}
