/*
 * Connects the app to the Google Play billing service, lists its in-app add-ons with prices and
 * pending status, runs purchases, acknowledges completed ones, reads back owned and historical
 * purchases, and formats prices in the store's currency. Every public operation first goes through
 * VerifyAndReconnectToBillingService, which reuses the live connection or starts a new one through
 * a throttled runner. The billing client reports back through the listener callbacks this class
 * implements. Those callbacks complete TaskCompletionSource fields that were stored by the connect
 * and purchase methods, so the stored source and the callback form one round trip. Product queries
 * set CurrencyCode and FirstProductFormattedPrice, which LocalizePrice reads later.
 */
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using FenraVel.Common.PCL.Common.Helpers;
using FenraVel.Common.PCL.Common.Services;
using FenraVel.Common.PCL.ViewModels.Messages;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Models;
using Android.Content;
using Android.Net;
using Android.App;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Enums;
using Java.Math;
using Java.Util;
using Java.Text;
using FenraVel.Contracts.Services.Marketplace;
using FenraVel.Resx;
using Android.BillingClient.Api;
using Android.Runtime;

namespace DalbeTro.Android.Services
{
    /// <summary>
    /// Derives from Java.Lang.Object because it implements Java listener interfaces and is passed
    /// to the billing client as its purchase, connection and acknowledgement listener.
    /// </summary>
    public class MarketplaceService2 : Java.Lang.Object, IMarketplaceService, IRestorePreviousPurchases, IBillingClientStateListener, IPurchasesUpdatedListener, IAcknowledgePurchaseResponseListener
    {
        /// <summary>
        /// Runs connection attempts one at a time, with at most one more waiting.
        /// </summary>
        private readonly FenraVel.Common.PCL.Common.Services.ThrottledRefreshTaskRunner _throttleRefreshTaskRunner = new FenraVel.Common.PCL.Common.Services.ThrottledRefreshTaskRunner(maxPendingQueueCount: 1);

        /// <summary>
        /// Called at purchase time to get the activity that LaunchBillingFlow shows its purchase
        /// screen over.
        /// </summary>
        private readonly Func<MainActivity> _mainActivityFunc;
        private readonly BillingClient _billingClient;
        /// <summary>
        /// Maps each store product id to the app's purchase level; it is both the list of ids
        /// queried and the filter applied to owned purchases.
        /// </summary>
        private readonly ReadOnlyDictionary<string, AppPurchaseLevelEnum> _productCodes;
        /// <summary>
        /// Set true only by a successful setup callback and cleared by a disconnect, so it is the
        /// sole record of whether the connection can be used.
        /// </summary>
        private bool _isServiceConnected;
        /// <summary>
        /// The connect attempt in flight, if any; OnBillingSetupFinished takes it and completes it.
        /// </summary>
        private TaskCompletionSource<bool> _tcsConnectToBilling;
        /// <summary>
        /// The caller's task for the single purchase in flight, completed later by
        /// OnPurchasesUpdated.
        /// </summary>
        private TaskCompletionSource<PurchaseResult> _tcsPurchaseUpdated;
        private AddOnProduct _productBeingPurchased;
        /// <summary>
        /// Store currency of the last product converted by a query; LocalizePrice reads it.
        /// </summary>
        internal string CurrencyCode;
        /// <summary>
        /// Store-formatted price of the first queried product; LocalizePrice searches it for a
        /// currency symbol to choose a formatter.
        /// </summary>
        internal string FirstProductFormattedPrice;

        #region Product Codes

        const string AllStatsStoreCode = "allstats";
        const string BabyCareStoreCode = "babycare";
        const string MilkBankStoreCode = "milkbank";
        const string ExportStoreCode = "export";
        const string AdFreeStoreCode = "ad_free";
        const string HealthStoreCode = "health";
        const string ProStoreCode = "pro";
        const string ProFamilyStoreCode = "profamily";

        #endregion

        public MarketplaceService2(Func<MainActivity> mainActivityFunc, Context applicationContext)
        {
            _mainActivityFunc = mainActivityFunc;

            // Eight fixed product ids. The keys become the query list in GetAvailableAddOns, and
            // the values are the levels returned for owned purchases.
            _productCodes = new ReadOnlyDictionary<string, AppPurchaseLevelEnum>(new Dictionary<string, AppPurchaseLevelEnum>
            {
                { AllStatsStoreCode, AppPurchaseLevelEnum.AllStats },
                { BabyCareStoreCode, AppPurchaseLevelEnum.BabyCare },
                { MilkBankStoreCode, AppPurchaseLevelEnum.MilkBank },
                { ExportStoreCode, AppPurchaseLevelEnum.Export },
                { AdFreeStoreCode, AppPurchaseLevelEnum.AdFree },
                { HealthStoreCode, AppPurchaseLevelEnum.Health },
                { ProStoreCode, AppPurchaseLevelEnum.IAPPro },
                { ProFamilyStoreCode, AppPurchaseLevelEnum.ProFamily },
            });

            // Purchase results reach OnPurchasesUpdated through SetListener(this).
            // EnablePendingPurchases allows purchases in the Pending state to arrive, which the
            // pending handling below relies on. No connection is opened here; the first operation
            // opens it.
            _billingClient = BillingClient.NewBuilder(applicationContext)
                .SetListener(this)
                .EnablePendingPurchases()
                .Build();
        }


        public void ReviewApp()
        {
            Intent intent = new Intent(Intent.ActionView);
            intent.SetData(global::Android.Net.Uri.Parse("market://details?id=" + global::Android.App.Application.Context.PackageName));
            // NewTask is needed because the activity is started from the application context, not
            // from an activity.
            intent.SetFlags(ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(intent);
        }

        /// <summary>
        /// Starts one connection attempt and returns a task that the setup callback completes. The
        /// new source is stored in the field before StartConnection is called, so
        /// OnBillingSetupFinished can find it.
        /// </summary>
        private Task ConnectToBillingClient()
        {
            if (_tcsConnectToBilling != null && _tcsConnectToBilling.Task.Status == TaskStatus.Running)
            {
                return _tcsConnectToBilling.Task;
            }
            // A previous source that is still pending is cancelled, so its awaiters do not wait on
            // an attempt that has been replaced; VerifyAndReconnectToBillingService treats that
            // cancellation as a failure and retries.
            _tcsConnectToBilling?.TrySetCanceled();
            var tcsConnectToBilling = new TaskCompletionSource<bool>();
            // StartConnection runs off the caller's thread, and the returned task completes only
            // when a listener callback or the catch below finishes the source.
            _ = Task.Run(() =>
            {
                _tcsConnectToBilling = tcsConnectToBilling;
                try
                {
                    _billingClient.StartConnection(this);
                }
                catch (Exception exc)
                {
                    // A synchronous failure in StartConnection faults the task, because no setup
                    // callback would arrive for it.
                    tcsConnectToBilling?.TrySetException(new MarketplaceServiceException("Exception in _billingClient.StartConnection", exc, "An error occurred connecting to Google Play Store."));
                }
            }).ConfigureAwait(false);
            return tcsConnectToBilling.Task;
        }

        /// <summary>
        /// Verifies if the client is still connected and will attempt one reconnnect.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="MarketplaceServiceException"></exception>
        public async Task VerifyAndReconnectToBillingService()
        {
            // When the connection is already flagged, the method returns at once and does no work.
            if (!IsServiceConnected())
            {
                try
                {
                    // If the first attempt throws or is cancelled, the exception is swallowed and
                    // exactly one more attempt is made; a failure on that second attempt
                    // propagates to the caller.
                    await _throttleRefreshTaskRunner.RunAsync(ConnectToBillingClient).ConfigureAwait(false);
                }
                catch
                {
                    await _throttleRefreshTaskRunner.RunAsync(ConnectToBillingClient).ConfigureAwait(false);
                }
                // The flag is read again instead of relying on the awaited task, so any path that
                // leaves it false ends in this exception.
                if (!IsServiceConnected())
                {
                    throw new MarketplaceServiceException("Unable to connect to store. No Error Occurred.", "An error occurred connecting to Google Play Store. No Connection could be made.");
                }
            }
        }

        private bool IsServiceConnected()
        {
            // Because the helper below returns true, the result equals _isServiceConnected.
            return _isServiceConnected && _internal_IsBillingClientConnectionStateConnected();
        }

        private bool _internal_IsBillingClientConnectionStateConnected()
        {
            // Reports connected unconditionally, so connection state rests on the flag alone.
            return true;
        }

        /// <summary>
        /// Completes any pending connect task. The field is cleared first, so a connect that the
        /// completion lets start keeps its own fresh task.
        /// </summary>
        public void OnBillingSetupFinished(BillingResult result)
        {
            var tcsConnectToBilling = System.Threading.Interlocked.Exchange(ref _tcsConnectToBilling, null);
            if (result.ResponseCode == BillingResponseCode.Ok)
            {
                _isServiceConnected = true;
                tcsConnectToBilling?.TrySetResult(true);
            }
            else
            {
                _isServiceConnected = false;
                tcsConnectToBilling?.TrySetException(new MarketplaceServiceException($"Unable to connect. ResultCode: {result.ResponseCode} | Message: {result.DebugMessage}",
                    FenraVel.Resx.Settings.Locale_PurchaseAddOns.AndroidMarketplace_UnableToConnect));
            }
        }

        /// <summary>
        /// The query methods also call this directly when a query returns ServiceDisconnected, so
        /// the next VerifyAndReconnectToBillingService opens a fresh connection.
        /// </summary>
        public void OnBillingServiceDisconnected()
        {
            //Service is disconnected... try to connect again on the next operation
            _isServiceConnected = false;
            // Cancels a connect attempt still in flight, so its awaiters end instead of waiting
            // for a setup callback.
            _tcsConnectToBilling?.TrySetCanceled(); //Cancel incase a call is pending.
            _tcsConnectToBilling = null;
        }


        /// <summary>
        /// Decides which query API GetAvailableAddOns uses: the ProductDetails API when supported,
        /// otherwise the older SKU API.
        /// </summary>
        private bool IsProductDetailsAvailable()
        {
            return _billingClient.IsFeatureSupported(BillingClient.FeatureType.ProductDetails).ResponseCode == BillingResponseCode.Ok;
        }

        /// <summary>
        /// Returns a task that the background work below completes. Each failure point fails it
        /// with a MarketplaceServiceException tagged " | Loc:n" in its technical message, while the
        /// user message stays the original exception text. Success comes only from the Process
        /// methods.
        /// </summary>
        public Task<IList<AddOnProduct>> GetAvailableAddOns()
        {
            // All eight ids from the product table are queried in one request.
            var skuList = _productCodes.Select(c => c.Key).ToList();
            var tcs = new TaskCompletionSource<IList<AddOnProduct>>();
            _ = Task.Run(async () =>
            {
                try
                {
                    await VerifyAndReconnectToBillingService().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    tcs.TrySetException(new MarketplaceServiceException(e.Message + " | Loc:0", e, e.Message));
                    return;
                }
                if (IsProductDetailsAvailable())
                {
                    await QueryProductDetails(skuList, tcs);
                }
                else
                {
                    await QuerySkuDetails(skuList, tcs);
                }
            });
            return tcs.Task;
        }

        private async Task QueryProductDetails(List<string> skuList, TaskCompletionSource<IList<AddOnProduct>> tcs)
        {
            // The builder is declared outside the try so that it can be built again for the retry
            // query after a disconnect.
            QueryProductDetailsParams.Builder param;
            try
            {
                param = QueryProductDetailsParams.NewBuilder();

                // Each id is wrapped as an in-app, one-time product; ids unknown to the store come
                // back without details rather than as an error.
                var products = skuList.Select(p => QueryProductDetailsParams.Product.NewBuilder()
                    .SetProductId(p)
                    .SetProductType(BillingClient.ProductType.InApp) //"subs" for subscriptions; "inapp" for one-time purchases
                    .Build()).ToList();

                param.SetProductList(products);
            }
            catch (Exception exc)
            {
                tcs.TrySetException(new MarketplaceServiceException(exc.Message + " | Loc:1", exc, exc.Message));
                return;
            }
            try
            {
                var skuDetailsResult = await _billingClient.QueryProductDetailsAsync(param.Build()).ConfigureAwait(false);
                // On ServiceDisconnected, the connection is marked lost and rebuilt, and the same
                // query is sent once more. Only this retry path reports analytics.
                if (skuDetailsResult.Result.ResponseCode == BillingResponseCode.ServiceDisconnected)
                {
                    //The connection to the service was lost and it attempts to reconnect itself, however, some billing library versions may not do this reliably, so we're going to attempt to reconnect as well.
                    OnBillingServiceDisconnected();
                    try
                    {
                        await VerifyAndReconnectToBillingService().ConfigureAwait(false);
                    }
                    catch (Exception exc)
                    {
                        tcs.TrySetException(new MarketplaceServiceException(exc.Message + " | Loc:2", exc, exc.Message));
                        return;
                    }
                    skuDetailsResult = await _billingClient.QueryProductDetailsAsync(param.Build()).ConfigureAwait(false);
                    var wasSuccessful = skuDetailsResult.Result.ResponseCode == BillingResponseCode.Ok;
                    var dictionary = new Dictionary<string, string>
                    {
                        {"Area", "QueryProductDetailsAsync.ServiceDisconnectedRetry"},
                        {"WasSuccessful", wasSuccessful.ToString() }
                    };
                    if (!wasSuccessful)
                    {
                        dictionary.Add("Code", skuDetailsResult.Result.ResponseCode.ToString());
                        dictionary.Add("Message", skuDetailsResult.Result.DebugMessage);
                    }
                    // Records the retry outcome under Area and WasSuccessful. The response code
                    // and debug message are added only when the retry failed.
                    GlobalServices.Analytics.TrackEvent("MarketplaceService", nameof(GetAvailableAddOns), dictionary);
                }
                // Runs even when the retry failed; a non-Ok result is turned into a Loc:4
                // exception there.
                ProcessQueryProductDetails(skuDetailsResult.Result, skuDetailsResult.ProductDetails, tcs);
                return;
            }
            catch (Exception exc)
            {
                tcs.TrySetException(new MarketplaceServiceException(exc.Message + " | Loc:3", exc, exc.Message));
                return;
            }
        }

        private void ProcessQueryProductDetails(BillingResult result, IList<ProductDetails> products, TaskCompletionSource<IList<AddOnProduct>> tcs)
        {
            // A non-Ok query fails the task, and ServiceDisconnected also clears the connection
            // flag so the next operation reconnects.
            if (result.ResponseCode != BillingResponseCode.Ok)
            {
                if (result.ResponseCode == BillingResponseCode.ServiceDisconnected)
                {
                    //The connection to the service was lost and it attempts to reconnect itself, however, some billing library versions may not do this reliably, so we're going to attempt to reconnect as well.
                    OnBillingServiceDisconnected();
                }
                tcs.TrySetException(new MarketplaceServiceException($"OnSkuDetailsResponse | ResponseCode : {result.ResponseCode} | Message : {result.DebugMessage} | Loc:4", null, result.DebugMessage));
                return;
            }
            IList<AddOnProduct> converted;
            try
            {
                // The first product's formatted price is kept only as a sample of the store's
                // currency symbol for LocalizePrice.
                if (products.Count > 0) //We're also going to use this for iPad, but only for informational purposes as all sku's have the same currency code - we hope!
                {
                    FirstProductFormattedPrice = products[0].GetOneTimePurchaseOfferDetails().FormattedPrice;
                }
                var pendingProductCodes = new Dictionary<string, Purchase>();
                try
                {
                    // Waits synchronously on Result inside the already-background work. A non-Ok
                    // purchases response leaves the pending map empty instead of failing the
                    // query.
                    var task = _billingClient.QueryPurchasesAsync(QueryPurchasesParams.NewBuilder().SetProductType(BillingClient.ProductType.InApp).Build());
                    if (task.Result.Result.ResponseCode == BillingResponseCode.Ok)
                    {
                        if (task.Result.Purchases != null)
                        {
                            foreach (var productCode in task.Result.Purchases)
                            {
                                if (productCode.PurchaseState == PurchaseState.Pending)
                                {
                                    foreach (var purchasedProduct in productCode.Products)
                                    {
                                        // Every product of a pending purchase is keyed to that
                                        // purchase; Dictionary.Add throws on a repeated product
                                        // id, which would end the query at Loc:5.
                                        pendingProductCodes.Add(purchasedProduct, productCode);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    tcs.TrySetException(new MarketplaceServiceException(exc.Message + " | Loc:5", exc, exc.Message));
                    return;
                }
                converted = products.Select(product =>
                {
                    // Overwritten for each product, so after the query it holds the last product's
                    // currency.
                    CurrencyCode = product.GetOneTimePurchaseOfferDetails().PriceCurrencyCode;
                    // PriceAsDecimal converts micros: 2,990,000 micros divided by 1,000,000 gives
                    // 2.99. Level comes from the product table, or Unknown for an unlisted id.
                    return new AddOnProduct
                    {
                        Name = product.Title,
                        Detail = product.Description,
                        Price = product.GetOneTimePurchaseOfferDetails().FormattedPrice,
                        PriceAsDecimal = product.GetOneTimePurchaseOfferDetails().PriceAmountMicros / 1000000.00m,
                        AppPurchaseLevelEnum = GetPurchaseLevelForProductCode(product.ProductId),
                        StoreCode = product.ProductId,
                        PlatformSpecificProduct = product,
                        IsTransactionPending = pendingProductCodes.ContainsKey(product.ProductId),
                    };
                }).ToList();
            }
            catch (Exception exc)
            {
                tcs.TrySetException(new MarketplaceServiceException(exc.Message + " | Loc:6", exc, exc.Message));
                return;
            }
            // The only success completion of the GetAvailableAddOns task.
            tcs.TrySetResult(converted);
            return;
        }

        [Obsolete("QuerySkuDetails is deprecated in the Google Billing SDK. It has been replaced with QueryProductDetails. In future, remove this method and associated calls.")]
        private async Task QuerySkuDetails(List<string> skuList, TaskCompletionSource<IList<AddOnProduct>> tcs)
        {
            // Same flow as QueryProductDetails, but it uses the SKU API for clients that lack
            // ProductDetails support.
            SkuDetailsParams.Builder param;
            try
            {
                param = SkuDetailsParams.NewBuilder();
                param.SetSkusList(skuList).SetType(BillingClient.SkuType.Inapp);
            }
            catch (Exception exc)
            {
                tcs.TrySetException(new MarketplaceServiceException(exc.Message + " | Loc:1", exc, exc.Message));
                return;
            }
            try
            {
                var skuDetailsResult = await _billingClient.QuerySkuDetailsAsync(param.Build()).ConfigureAwait(false);
                if (skuDetailsResult.Result.ResponseCode == BillingResponseCode.ServiceDisconnected)
                {
                    //The connection to the service was lost and it attempts to reconnect itself, however, some billing library versions may not do this reliably, so we're going to attempt to reconnect as well.
                    OnBillingServiceDisconnected();
                    try
                    {
                        await VerifyAndReconnectToBillingService().ConfigureAwait(false);
                    }
                    catch (Exception exc)
                    {
                        tcs.TrySetException(new MarketplaceServiceException(exc.Message + " | Loc:2", exc, exc.Message));
                        return;
                    }
                    skuDetailsResult = await _billingClient.QuerySkuDetailsAsync(param.Build()).ConfigureAwait(false);
                    var wasSuccessful = skuDetailsResult.Result.ResponseCode == BillingResponseCode.Ok;
                    var dictionary = new Dictionary<string, string>
                    {
                        {"Area", "QuerySkuDetailsAsync.ServiceDisconnectedRetry"},
                        {"WasSuccessful", wasSuccessful.ToString() }
                    };
                    if (!wasSuccessful)
                    {
                        dictionary.Add("Code", skuDetailsResult.Result.ResponseCode.ToString());
                        dictionary.Add("Message", skuDetailsResult.Result.DebugMessage);
                    }
                    GlobalServices.Analytics.TrackEvent("MarketplaceService", nameof(GetAvailableAddOns), dictionary);
                }
                // Awaited, because this path's purchase lookup is asynchronous.
                await ProcessQuerySkuDetails(skuDetailsResult.Result, skuDetailsResult.SkuDetails, tcs).ConfigureAwait(false);
                return;
            }
            catch (Exception exc)
            {
                tcs.TrySetException(new MarketplaceServiceException(exc.Message + " | Loc:3", exc, exc.Message));
                return;
            }
        }

        [Obsolete("Logic in ProcessQuerySkuDetails is deprecated in the Google Billing SDK. In future only ProcessQueryProductDetails will be used and this remove can be removed along with associated calls.")]
        private async Task ProcessQuerySkuDetails(BillingResult result, IList<SkuDetails> products, TaskCompletionSource<IList<AddOnProduct>> tcs)
        {
            if (result.ResponseCode != BillingResponseCode.Ok)
            {
                if (result.ResponseCode == BillingResponseCode.ServiceDisconnected)
                {
                    //The connection to the service was lost and it attempts to reconnect itself, however, some billing library versions may not do this reliably, so we're going to attempt to reconnect as well.
                    OnBillingServiceDisconnected();
                }
                tcs.TrySetException(new MarketplaceServiceException($"OnSkuDetailsResponse | ResponseCode : {result.ResponseCode} | Message : {result.DebugMessage} | Loc:4", null, result.DebugMessage));
                return;
            }
            IList<AddOnProduct> converted;
            try
            {
                if (products.Count > 0) //We're also going to use this for iPad, but only for informational purposes as all sku's have the same currency code - we hope!
                {
                    // The SKU API already supplies the store-formatted price string.
                    FirstProductFormattedPrice = products[0].Price;
                }
                var pendingProductCodes = new Dictionary<string, Purchase>();
                try
                {
                    // Awaited here, unlike the ProductDetails path. The null-conditional check
                    // below treats a missing result as not Ok.
                    var purchasesResult = await _billingClient.QueryPurchasesAsync(QueryPurchasesParams.NewBuilder().SetProductType(BillingClient.ProductType.InApp).Build()).ConfigureAwait(false);
                    if (purchasesResult.Result?.ResponseCode == BillingResponseCode.Ok)
                    {
                        if (purchasesResult.Purchases != null)
                        {
                            foreach (var inappPurchasesList in purchasesResult.Purchases)
                            {
                                if (inappPurchasesList.PurchaseState == PurchaseState.Pending)
                                {
                                    // Pending purchases are keyed by their SKU strings, with the
                                    // same repeated-key rule as in the ProductDetails path.
                                    foreach (var sku in inappPurchasesList.Skus)
                                    {
                                        pendingProductCodes.Add(sku, inappPurchasesList);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    tcs.TrySetException(new MarketplaceServiceException(exc.Message + " | Loc:5", exc, exc.Message));
                    return;
                }
                converted = products.Select(product =>
                {
                    CurrencyCode = product.PriceCurrencyCode;
                    return new AddOnProduct
                    {
                        Name = product.Title,
                        Detail = product.Description,
                        Price = product.Price,
                        PriceAsDecimal = product.PriceAmountMicros / 1000000.00m,
                        AppPurchaseLevelEnum = GetPurchaseLevelForProductCode(product.Sku),
                        StoreCode = product.Sku,
                        PlatformSpecificProduct = product,
                        IsTransactionPending = pendingProductCodes.ContainsKey(product.Sku),
                    };
                }).ToList();
            }
            catch (Exception exc)
            {
                tcs.TrySetException(new MarketplaceServiceException(exc.Message + " | Loc:6", exc, exc.Message));
                return;
            }
            tcs.TrySetResult(converted);
            return;
        }

        /// <summary>
        /// Conditional("DEBUG") removes every call to this method from builds where DEBUG is not
        /// defined.
        /// </summary>
        [Conditional("DEBUG")]
        private static void ShowThreadInformation(string taskName)
        {
        }

        /// <summary>
        /// Connects, records the product and task for OnPurchasesUpdated, then launches the
        /// purchase screen. The returned task completes either here, when the launch fails, or
        /// later in the purchase callback.
        /// </summary>
        public Task<PurchaseResult> PurchaseAddOn(AddOnProduct addOnProduct)
        {
            var tcs = new TaskCompletionSource<PurchaseResult>();
            _ = Task.Run(async () =>
            {
                try
                {
                    await VerifyAndReconnectToBillingService().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    tcs.TrySetException(new MarketplaceServiceException(e.Message + " | Loc:0", e, e.Message));
                    return;
                }
                // These two fields hold one purchase at a time. A second call replaces them, so
                // the callback completes only the latest caller's task.
                _productBeingPurchased = addOnProduct;
                _tcsPurchaseUpdated = tcs;
                // LaunchBillingFlow shows UI over the activity, so it runs on the main thread; any
                // error on that thread is caught and routed to the task.
                Device.BeginInvokeOnMainThread(() =>
                  {
                      try
                      {
                          // The product must come from the ProductDetails query path, because the
                          // cast expects ProductDetails; any other type throws here and ends up as
                          // a Loc:2 failure.
                          var productDetailsParams = BillingFlowParams.ProductDetailsParams.NewBuilder()
                            .SetProductDetails((ProductDetails)addOnProduct.PlatformSpecificProduct).Build();

                          var productDetailsParamsList = new List<BillingFlowParams.ProductDetailsParams> { productDetailsParams };

                          var param = BillingFlowParams.NewBuilder().SetProductDetailsParamsList(productDetailsParamsList).Build();

                          var result = _billingClient.LaunchBillingFlow(_mainActivityFunc(), param);
                          // Only a non-Ok launch completes the task here. On Ok, the outcome
                          // arrives through OnPurchasesUpdated.
                          if (result.ResponseCode != BillingResponseCode.Ok)
                          {
                              var ex = new MarketplaceServiceException($"ResponseCode was not Ok | ResponseCode : {result.ResponseCode} | DebugMessage : {result.DebugMessage} | Loc:1", result.DebugMessage);
                              GlobalServices.Analytics.TrackError(ex, nameof(PurchaseAddOn), nameof(_billingClient.LaunchBillingFlow), true);
                              _tcsPurchaseUpdated?.TrySetException(ex);
                          }
                      }
                      catch (Exception e)
                      {
                          GlobalServices.Analytics.TrackError(e, nameof(PurchaseAddOn), nameof(_billingClient.LaunchBillingFlow), true);
                          _tcsPurchaseUpdated?.TrySetException(new MarketplaceServiceException(e.Message + " | Loc:2", e, e.Message));
                      }
                  });
            }).ConfigureAwait(false);
            return tcs.Task;
        }

        public void OnPurchasesUpdated(BillingResult result, IList<Purchase> purchases)
        {
            // The in-flight task and product are taken and cleared before anything else, so a
            // later callback that no purchase started sees tcs as null.
            var tcs = _tcsPurchaseUpdated;
            var tempAddOnProduct = _productBeingPurchased;
            _tcsPurchaseUpdated = null;
            _productBeingPurchased = null;
            try
            {
                if (result.ResponseCode != BillingResponseCode.Ok)
                {
                    Exception ex = new MarketplaceServiceException($"ResponseCode was not Ok | ResponseCode : {result.ResponseCode} | DebugMessage : {result.DebugMessage} | Loc:3", result.DebugMessage);
                    // A user cancel is surfaced as an OperationCanceledException, with the billing
                    // exception as its inner exception, so callers can tell a cancel apart from a
                    // failure.
                    if (result.ResponseCode == BillingResponseCode.UserCanceled)
                    {
                        ex = new OperationCanceledException(result.DebugMessage, ex);
                    }
                    GlobalServices.Analytics.TrackError(ex, nameof(OnPurchasesUpdated), $"tcs has value: {tcs != null}");
                    tcs?.TrySetException(ex);
                    return;
                }
                if (purchases == null)
                {
                    var ex = new MarketplaceServiceException("purchases was empty | DebugMessage : " + result.DebugMessage + " | Loc:4", result.DebugMessage);
                    GlobalServices.Analytics.TrackError(ex, nameof(OnPurchasesUpdated), $"tcs has value: {tcs != null}");
                    tcs?.TrySetException(ex);
                    return;
                }

                // Only the first purchase in the list is examined.
                var item = purchases?.FirstOrDefault();
                if (item == null)
                {
                    var ex = new MarketplaceServiceException("purchase was null | DebugMessage : " + result.DebugMessage + " | Loc:5", result.DebugMessage);
                    GlobalServices.Analytics.TrackError(ex, nameof(OnPurchasesUpdated), $"tcs has value: {tcs != null}");
                    tcs?.TrySetException(ex);
                    return;
                }

                if (item.PurchaseState != PurchaseState.Purchased)
                {
                    if (item.PurchaseState == PurchaseState.Pending)
                    {
                        // A pending purchase resolves as success with IsTransactionPending set.
                        // When no caller is waiting, nothing is done.
                        if (tcs != null && tempAddOnProduct != null)
                        {
                            tcs.TrySetResult(new PurchaseResult { AddOnProduct = tempAddOnProduct, IsTransactionPending = true });
                        }
                    }
                    else
                    {
                        var ex = new MarketplaceServiceException($"Purchase state was not Purchased | State: {item.PurchaseState} | DebugMessage : {result.DebugMessage} | Loc:6", result.DebugMessage);
                        GlobalServices.Analytics.TrackError(ex, nameof(OnPurchasesUpdated), $"tcs has value: {tcs != null}");
                        tcs?.TrySetException(ex);
                    }
                    return;
                }
                //Do NOT send to server here - it's done in caller of PurchaseAddon(). Ensure successful delivery to server before consuming item.
                try
                {
                    // Acknowledgement is started only for Purchased items. Its outcome arrives
                    // later in OnAcknowledgePurchaseResponse.
                    AcknowledgePurchaseAsNeeded(item);
                }
                catch (Exception ex)
                {
                    GlobalServices.Analytics.TrackError(ex, nameof(OnPurchasesUpdated), "AcknowledgePurchaseAsNeeded");
                    // After this failure, the TrySetResult below does nothing, because the task is
                    // already faulted.
                    tcs?.TrySetException(new MarketplaceServiceException(ex.Message + " | Loc:7", ex, string.Empty));
                }
                // With no waiting caller, the purchase is announced through the default messenger
                // so that listeners refresh add-on status.
                if (tcs == null)
                {
                    // Means this is an existing purchase being restored. 
                    Messenger.Default.Send(new RefreshAddOnStatusMessage(false));
                    return;
                }
                // Receipt carries the purchase token and PaymentId the order id; the caller must
                // deliver these to the server.
                tcs.TrySetResult(new PurchaseResult { Receipt = item.PurchaseToken, PaymentId = item.OrderId, AddOnProduct = tempAddOnProduct });
            }
            catch (Exception e)
            {
                var ex = new MarketplaceServiceException("Unexpected error in OnPurchasesUpdated | DebugMessage : " + result?.DebugMessage + " | Loc:8", e, string.Empty);
                GlobalServices.Analytics.TrackError(ex, nameof(OnPurchasesUpdated), $"tcs has value: {tcs != null}");
                tcs?.TrySetException(ex);
            }
        }

        /// <summary>
        /// Skips purchases that are already acknowledged, so repeated calls for the same purchase
        /// are harmless on this side.
        /// </summary>
        private void AcknowledgePurchaseAsNeeded(Purchase purchase)
        {
            if (purchase.IsAcknowledged) { return; }
            var acknowledgePurchaseParams = AcknowledgePurchaseParams.NewBuilder().SetPurchaseToken(purchase.PurchaseToken).Build();
            // The request is asynchronous, and this instance receives its result.
            _billingClient.AcknowledgePurchase(acknowledgePurchaseParams, this);
        }

        /// <summary>
        /// An Ok result needs nothing. Any other result only pauses an attached debugger; it is not
        /// retried or reported.
        /// </summary>
        public void OnAcknowledgePurchaseResponse(BillingResult result)
        {
            if (result.ResponseCode == BillingResponseCode.Ok)
            {
                return;
            }
            Debugger.Break();
        }
        /// <summary>
        /// Lists owned, completed purchases of known products and acknowledges each of them.
        /// Connection failure throws before any query is made.
        /// </summary>
        public async Task<List<PurchaseResultFromQuery>> GetAppStorePurchases()
        {
            var results = new List<PurchaseResultFromQuery>();
            await VerifyAndReconnectToBillingService().ConfigureAwait(false);
            // The flag is checked again after the reconnect; if it has dropped in the meantime, an
            // empty list is returned.
            if (IsServiceConnected())
            {
                QueryPurchasesResult purchasesResult;
                try
                {
                    purchasesResult = await _billingClient.QueryPurchasesAsync(QueryPurchasesParams.NewBuilder().SetProductType(BillingClient.ProductType.InApp).Build()).ConfigureAwait(false);
                }
                catch (Exception exc)
                {
                    GlobalServices.Analytics.TrackError(exc, "GetAppPurchaseLevel", "_billingClient.QueryPurchasesAsync(QueryPurchasesParams)");
                    throw new MarketplaceServiceException(exc.Message + " | Loc:1", exc, exc.Message);
                }
                try
                {
                    // This exception is thrown inside the outer try, so the catch below rewraps it
                    // as Loc:3, keeping it as the inner exception.
                    if (purchasesResult.Result.ResponseCode != BillingResponseCode.Ok)
                    {
                        var ex = new ApplicationException($"BillingClient.QueryPurchasesAsync resulted in ResponseCode: {purchasesResult.Result.ResponseCode} | BillingResult.Message: {purchasesResult.Result.DebugMessage}");
                        GlobalServices.Analytics.TrackError(ex, nameof(GetAppStorePurchases), "Error obtaining purchases.");
                        throw new MarketplaceServiceException("BillingService.GetAppStorePurchases.QueryPurchasesAsync resulted non-ok response code. | Loc:2", ex, "Error obtaining purchases.");
                    }
                    if (purchasesResult.Purchases != null)
                    {
                        foreach (var purchase in purchasesResult.Purchases)
                        {
                            // Pending and other states are skipped, and ids missing from the
                            // product table are ignored.
                            if (purchase.PurchaseState == PurchaseState.Purchased)
                            {
                                foreach (var sku in purchase.Products)
                                {
                                    if (_productCodes.ContainsKey(sku))
                                    {
                                        // A purchase with several known products yields one entry
                                        // per product, each with the same order id, token and
                                        // signature.
                                        results.Add(new PurchaseResultFromQuery
                                        {
                                            AppStore = AppStoreEnum.GooglePlay,
                                            TransactionId = purchase.OrderId,
                                            Receipt = purchase.PurchaseToken,
                                            Signature = purchase.Signature,
                                            Sku = sku,
                                            PurchaseLevel = _productCodes[sku],
                                            PurchaseDateTime = DateTimeHelpers.FromUnixTime(purchase.PurchaseTime),
                                        });
                                        try
                                        {
                                            // Acknowledgement failures are only logged, so one bad
                                            // purchase does not drop the others from the result.
                                            AcknowledgePurchaseAsNeeded(purchase);
                                        }
                                        catch (Exception exc)
                                        {
                                            GlobalServices.Analytics.TrackError(exc, "GetAppPurchaseLevel", "AcknowledgePurchaseAsNeeded");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    GlobalServices.Analytics.TrackError(exc, "GetAppPurchaseLevel", "Error processing QueryPurchasesAsync result");
                    throw new MarketplaceServiceException(exc.Message + " | Loc:3", exc, "Error obtaining purchases.");
                }
            }
            return results;
        }

        /// <summary>
        /// Completes immediately; nothing is removed from the store.
        /// </summary>
        public Task DeleteAppStorePurchase(string existingTransactionId)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns Unknown for ids that are not in the product table.
        /// </summary>
        internal AppPurchaseLevelEnum GetPurchaseLevelForProductCode(string productId)
        {
            if (_productCodes.ContainsKey(productId))
            {
                return _productCodes[productId];
            }
            return AppPurchaseLevelEnum.Unknown;
        }

        /// <summary>
        /// Formats a price in the store currency. In order, it tries: the store-currency formatter,
        /// when its symbol appears in FirstProductFormattedPrice; then the UI culture, when that
        /// culture's symbol appears there; then the store-currency formatter regardless. For
        /// example, with CurrencyCode "EUR" and a sample price containing "€", 4.99 is formatted by
        /// the Java formatter. A zero or negative price returns an empty string.
        /// </summary>
        public string LocalizePrice(decimal price)
        {
            if (price > Decimal.Zero)
            {
                var nf = GetNumberFormatterForCurrencyCode(CurrencyCode);
                if (nf != null)
                {
                    var symbol = nf?.Currency?.Symbol;
                    if (symbol != null && FirstProductFormattedPrice.Contains(symbol))
                    {
                        return nf.Format((double)price);
                    }
                }
                //used by iOS and Android only.
                if (FirstProductFormattedPrice.Contains(System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.CurrencySymbol))
                {
                    return price.ToString("C", System.Globalization.CultureInfo.CurrentUICulture);
                }
                if (nf != null)
                {
                    return nf.Format((double)price);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the default Java locale's currency layout with the store's currency swapped in. A
        /// null or unrecognized code makes Currency.GetInstance throw, which is logged, and null is
        /// returned.
        /// </summary>
        private static NumberFormat GetNumberFormatterForCurrencyCode(string currencyCode)
        {
            try
            {
                var priceFormatter = NumberFormat.GetCurrencyInstance(Java.Util.Locale.Default);
                priceFormatter.Currency = Currency.GetInstance(currencyCode);
                return priceFormatter;
            }
            catch (System.Exception exc)
            {
                GlobalServices.Analytics.TrackError(exc, nameof(GetNumberFormatterForCurrencyCode), currencyCode);
            }
            return null;
        }

        static readonly object LoggingLockObject = new object();

        /// <summary>
        /// Counts the distinct products in the in-app purchase history. For example, records for
        /// ["pro"] and ["pro","export"] give 2. It then reruns GetAppStorePurchases so that owned
        /// purchases are acknowledged, and discards that call's list.
        /// </summary>
        public async Task<int> RestorePreviousPurchases()
        {
            int count = 0;
            await VerifyAndReconnectToBillingService().ConfigureAwait(false);
            try
            {
                var histResult = await _billingClient.QueryPurchaseHistoryAsync(BillingClient.ProductType.InApp).ConfigureAwait(false);

                if (histResult?.Result?.ResponseCode != BillingResponseCode.Ok)
                {
                    // A missing or non-Ok history result is logged and thrown. The catch below
                    // logs it again and rethrows it unchanged.
                    var ex = new MarketplaceServiceException($"OnPurchaseHistoryResponse | ResponseCode : {histResult?.Result?.ResponseCode} | Message : {histResult?.Result?.DebugMessage}", null, string.Empty);
                    GlobalServices.Analytics.TrackError(ex, "method", nameof(OnPurchasesUpdated));
                    throw ex;
                }

                var purchases = histResult?.PurchaseHistoryRecords;
                count = purchases.SelectMany(p => p.Products).Distinct().Count();
                await GetAppStorePurchases().ConfigureAwait(false);
            }
            catch (Exception exc)
            {
                GlobalServices.Analytics.TrackError(exc, nameof(GetAvailableAddOns), "QuerySkuDetailsAsync");
                // A bare throw keeps the original exception and stack for the caller.
                throw;
            }
            return count;
        }
    }
}
