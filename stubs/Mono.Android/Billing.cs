// Stand-in for Google Play Billing (Android.BillingClient.Api). The stand-in Play Store (PlayStore) starts
// with no products and no purchases, so the app is unpaid; the purchase screen is always closed unpaid
// (UserCanceled). Only a test's own call to PlayStore.AddProduct / AddPurchase puts anything in it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.BillingClient.Api
{
    /// <summary>The Play Store account of the stand-in device: the products on sale and what was bought.</summary>
    public static class PlayStore
    {
        static readonly object Lock = new object();
        static readonly List<ProductDetails> Catalogue = new List<ProductDetails>();
        static readonly List<Purchase> Owned = new List<Purchase>();
        static int _orders;

        public static void AddProduct(ProductDetails product)
        {
            lock (Lock) Catalogue.Add(product ?? throw new ArgumentNullException(nameof(product)));
        }

        /// <summary>Records a purchase of the product (by a test, never by the app).</summary>
        public static Purchase AddPurchase(string productId, PurchaseState state = PurchaseState.Purchased)
        {
            lock (Lock)
            {
                var purchase = new Purchase($"GPA.0000-{++_orders:D4}", productId, state, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), Guid.NewGuid().ToString("N"));
                Owned.Add(purchase);
                return purchase;
            }
        }

        /// <summary>Empties the store again: no products, no purchases.</summary>
        public static void Clear()
        {
            lock (Lock) { Catalogue.Clear(); Owned.Clear(); }
        }

        internal static List<ProductDetails> Products(IEnumerable<string> ids)
        {
            lock (Lock) return Catalogue.Where(p => ids.Contains(p.ProductId)).ToList();
        }

        internal static List<Purchase> Purchases()
        {
            lock (Lock) return Owned.ToList();
        }

        internal static void Acknowledge(string purchaseToken)
        {
            lock (Lock)
                foreach (var purchase in Owned.Where(p => p.PurchaseToken == purchaseToken))
                    purchase.IsAcknowledged = true;
        }
    }

    public enum BillingResponseCode
    {
        ServiceTimeout = -3,
        FeatureNotSupported = -2,
        ServiceDisconnected = -1,
        Ok = 0,
        UserCanceled = 1,
        ServiceUnavailable = 2,
        BillingUnavailable = 3,
        ItemUnavailable = 4,
        DeveloperError = 5,
        Error = 6,
        ItemAlreadyOwned = 7,
        ItemNotOwned = 8,
    }

    public enum PurchaseState
    {
        UnspecifiedState = 0,
        Purchased = 1,
        Pending = 2,
    }

    public class BillingResult : Java.Lang.Object
    {
        public BillingResult(BillingResponseCode responseCode, string debugMessage) { ResponseCode = responseCode; DebugMessage = debugMessage; }
        public BillingResponseCode ResponseCode { get; }
        public string DebugMessage { get; }
        internal static BillingResult Ok => new BillingResult(BillingResponseCode.Ok, string.Empty);
    }

    public interface IBillingClientStateListener : Android.Runtime.IJavaObject
    {
        void OnBillingServiceDisconnected();
        void OnBillingSetupFinished(BillingResult result);
    }

    public interface IPurchasesUpdatedListener : Android.Runtime.IJavaObject
    {
        void OnPurchasesUpdated(BillingResult result, IList<Purchase> purchases);
    }

    public interface IAcknowledgePurchaseResponseListener : Android.Runtime.IJavaObject
    {
        void OnAcknowledgePurchaseResponse(BillingResult result);
    }

    public interface IPurchaseHistoryResponseListener : Android.Runtime.IJavaObject
    {
        void OnPurchaseHistoryResponse(BillingResult result, IList<PurchaseHistoryRecord> history);
    }

    public interface ISkuDetailsResponseListener : Android.Runtime.IJavaObject
    {
        void OnSkuDetailsResponse(BillingResult result, IList<SkuDetails> skuDetails);
    }

    /// <summary>The billing client, answering from <see cref="PlayStore"/>. Callbacks arrive on the main thread.</summary>
    public class BillingClient : Java.Lang.Object
    {
        readonly IPurchasesUpdatedListener _listener;

        BillingClient(IPurchasesUpdatedListener listener) { _listener = listener; }

        public static Builder NewBuilder(Context context) => new Builder();

        /// <summary>
        /// Setup always reports Ok here, and OnBillingServiceDisconnected is never called; the real
        /// client can report a failed setup or a lost connection to the Play service.
        /// </summary>
        public void StartConnection(IBillingClientStateListener listener)
            => Post(() => listener.OnBillingSetupFinished(BillingResult.Ok));

        /// <summary>
        /// Every feature other than product details is reported as unsupported in this stub,
        /// including ones the real client supports, such as subscriptions.
        /// </summary>
        public BillingResult IsFeatureSupported(string feature)
            => feature == FeatureType.ProductDetails ? BillingResult.Ok : new BillingResult(BillingResponseCode.FeatureNotSupported, feature);

        public Task<QueryProductDetailsResult> QueryProductDetailsAsync(QueryProductDetailsParams @params)
            => Task.Run(() => new QueryProductDetailsResult(BillingResult.Ok, PlayStore.Products(@params.ProductIds)));

        public Task<QuerySkuDetailsResult> QuerySkuDetailsAsync(SkuDetailsParams @params)
            => Task.Run(() => new QuerySkuDetailsResult(BillingResult.Ok, PlayStore.Products(@params.Skus).Select(p => new SkuDetails(p)).ToList()));

        /// <summary>
        /// The product type in the params is ignored, so every recorded purchase comes back,
        /// whatever its type; the real client returns only purchases of the requested type.
        /// </summary>
        public Task<QueryPurchasesResult> QueryPurchasesAsync(QueryPurchasesParams @params)
            => Task.Run(() => new QueryPurchasesResult(BillingResult.Ok, PlayStore.Purchases()));

        /// <summary>
        /// skuType is ignored here, so every recorded purchase is returned; the real client filters
        /// by type.
        /// </summary>
        public Purchase.PurchasesResult QueryPurchases(string skuType)
            => new Purchase.PurchasesResult((int)BillingResponseCode.Ok, PlayStore.Purchases());

        /// <summary>
        /// productType is ignored, and each record carries only the product ids, without the token
        /// or the time of the real history records.
        /// </summary>
        public Task<QueryPurchaseHistoryResult> QueryPurchaseHistoryAsync(string productType)
            => Task.Run(() => new QueryPurchaseHistoryResult(BillingResult.Ok, PlayStore.Purchases().Select(p => new PurchaseHistoryRecord(p.Products)).ToList()));

        /// <summary>Opens the purchase screen; on the stand-in it is closed without paying (UserCanceled).</summary>
        public BillingResult LaunchBillingFlow(Activity activity, BillingFlowParams @params)
        {
            if (activity == null) return new BillingResult(BillingResponseCode.DeveloperError, "No activity to show the purchase screen on.");
            Post(() => _listener?.OnPurchasesUpdated(new BillingResult(BillingResponseCode.UserCanceled, "The purchase was not paid."), null));
            return BillingResult.Ok;
        }

        public void AcknowledgePurchase(AcknowledgePurchaseParams @params, IAcknowledgePurchaseResponseListener listener)
        {
            PlayStore.Acknowledge(@params.PurchaseToken);
            Post(() => listener.OnAcknowledgePurchaseResponse(BillingResult.Ok));
        }

        static void Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        public class Builder : Java.Lang.Object
        {
            IPurchasesUpdatedListener _listener;
            public Builder SetListener(IPurchasesUpdatedListener listener) { _listener = listener; return this; }
            public Builder EnablePendingPurchases() => this;
            /// <summary>
            /// A builder with no listener still builds here; the real builder throws when no
            /// purchases-updated listener was set.
            /// </summary>
            public BillingClient Build() => new BillingClient(_listener);
        }

        public static class FeatureType
        {
            public const string ProductDetails = "fff";
        }

        public static class ProductType
        {
            public const string InApp = "inapp";
        }

        public static class SkuType
        {
            public const string Inapp = "inapp";
        }
    }

    public class ProductDetails : Java.Lang.Object
    {
        readonly OneTimePurchaseOfferDetails _offer;

        public ProductDetails(string productId, string title, string description, long priceAmountMicros, string priceCurrencyCode, string formattedPrice)
        {
            ProductId = productId; Title = title; Description = description;
            _offer = new OneTimePurchaseOfferDetails(formattedPrice, priceAmountMicros, priceCurrencyCode);
        }

        public string ProductId { get; }
        public string Title { get; }
        public string Description { get; }
        public OneTimePurchaseOfferDetails GetOneTimePurchaseOfferDetails() => _offer;

        public class OneTimePurchaseOfferDetails : Java.Lang.Object
        {
            internal OneTimePurchaseOfferDetails(string formattedPrice, long priceAmountMicros, string priceCurrencyCode)
            {
                FormattedPrice = formattedPrice; PriceAmountMicros = priceAmountMicros; PriceCurrencyCode = priceCurrencyCode;
            }
            public string FormattedPrice { get; }
            public long PriceAmountMicros { get; }
            public string PriceCurrencyCode { get; }
        }
    }

    public class SkuDetails : Java.Lang.Object
    {
        internal SkuDetails(ProductDetails product)
        {
            Sku = product.ProductId; Title = product.Title; Description = product.Description;
            var offer = product.GetOneTimePurchaseOfferDetails();
            Price = offer.FormattedPrice; PriceAmountMicros = offer.PriceAmountMicros; PriceCurrencyCode = offer.PriceCurrencyCode;
        }
        public string Sku { get; }
        public string Title { get; }
        public string Description { get; }
        public string Price { get; }
        public long PriceAmountMicros { get; }
        public string PriceCurrencyCode { get; }
    }

    public class Purchase : Java.Lang.Object
    {
        internal Purchase(string orderId, string productId, PurchaseState state, long purchaseTime, string purchaseToken)
        {
            OrderId = orderId; Products = new List<string> { productId }; PurchaseState = state; PurchaseTime = purchaseTime; PurchaseToken = purchaseToken;
        }

        public string OrderId { get; }
        public IList<string> Products { get; }
        public IList<string> Skus => Products;
        public string Sku => Products.FirstOrDefault();
        public PurchaseState PurchaseState { get; }
        public long PurchaseTime { get; }
        public string PurchaseToken { get; }
        /// <summary>The stand-in store signs nothing.</summary>
        public string Signature => string.Empty;
        public bool IsAcknowledged { get; internal set; }

        public class PurchasesResult : Java.Lang.Object
        {
            internal PurchasesResult(int responseCode, IList<Purchase> purchasesList) { ResponseCode = responseCode; PurchasesList = purchasesList; }
            public int ResponseCode { get; }
            public IList<Purchase> PurchasesList { get; }
        }
    }

    public class PurchaseHistoryRecord : Java.Lang.Object
    {
        internal PurchaseHistoryRecord(IList<string> products) { Products = products; }
        public IList<string> Products { get; }
        public string Sku => Products.FirstOrDefault();
    }

    public class QueryProductDetailsResult : Java.Lang.Object
    {
        internal QueryProductDetailsResult(BillingResult result, IList<ProductDetails> productDetails) { Result = result; ProductDetails = productDetails; }
        public BillingResult Result { get; }
        public IList<ProductDetails> ProductDetails { get; }
    }

    public class QuerySkuDetailsResult : Java.Lang.Object
    {
        internal QuerySkuDetailsResult(BillingResult result, IList<SkuDetails> skuDetails) { Result = result; SkuDetails = skuDetails; }
        public BillingResult Result { get; }
        public IList<SkuDetails> SkuDetails { get; }
    }

    public class QueryPurchasesResult : Java.Lang.Object
    {
        internal QueryPurchasesResult(BillingResult result, IList<Purchase> purchases) { Result = result; Purchases = purchases; }
        public BillingResult Result { get; }
        public IList<Purchase> Purchases { get; }
    }

    public class QueryPurchaseHistoryResult : Java.Lang.Object
    {
        internal QueryPurchaseHistoryResult(BillingResult result, IList<PurchaseHistoryRecord> records) { Result = result; PurchaseHistoryRecords = records; }
        public BillingResult Result { get; }
        public IList<PurchaseHistoryRecord> PurchaseHistoryRecords { get; }
    }

    public class AcknowledgePurchaseParams : Java.Lang.Object
    {
        internal string PurchaseToken { get; private set; }
        public static Builder NewBuilder() => new Builder();

        public class Builder : Java.Lang.Object
        {
            string _token;
            public Builder SetPurchaseToken(string purchaseToken) { _token = purchaseToken; return this; }
            public AcknowledgePurchaseParams Build() => new AcknowledgePurchaseParams { PurchaseToken = _token };
        }
    }

    public class BillingFlowParams : Java.Lang.Object
    {
        internal IList<ProductDetailsParams> Products { get; private set; }
        public static Builder NewBuilder() => new Builder();

        public class Builder : Java.Lang.Object
        {
            IList<ProductDetailsParams> _products;
            public Builder SetProductDetailsParamsList(IList<ProductDetailsParams> productDetailsParamsList) { _products = productDetailsParamsList; return this; }
            public BillingFlowParams Build() => new BillingFlowParams { Products = _products };
        }

        public class ProductDetailsParams : Java.Lang.Object
        {
            internal ProductDetails ProductDetails { get; private set; }
            public static Builder NewBuilder() => new Builder();

            public class Builder : Java.Lang.Object
            {
                ProductDetails _details;
                public Builder SetProductDetails(ProductDetails productDetails) { _details = productDetails; return this; }
                public ProductDetailsParams Build() => new ProductDetailsParams { ProductDetails = _details ?? throw new InvalidOperationException("ProductDetails is required.") };
            }
        }
    }

    public class QueryProductDetailsParams : Java.Lang.Object
    {
        internal IList<string> ProductIds { get; private set; }
        public static Builder NewBuilder() => new Builder();

        public class Builder : Java.Lang.Object
        {
            IList<Product> _products = new List<Product>();
            public Builder SetProductList(IList<Product> productList) { _products = productList; return this; }
            public QueryProductDetailsParams Build() => new QueryProductDetailsParams { ProductIds = _products.Select(p => p.ProductId).ToList() };
        }

        public class Product : Java.Lang.Object
        {
            internal string ProductId { get; private set; }
            internal string ProductType { get; private set; }
            public static Builder NewBuilder() => new Builder();

            public class Builder : Java.Lang.Object
            {
                string _id;
                string _type;
                public Builder SetProductId(string productId) { _id = productId; return this; }
                public Builder SetProductType(string productType) { _type = productType; return this; }
                public Product Build() => new Product { ProductId = _id, ProductType = _type };
            }
        }
    }

    public class QueryPurchasesParams : Java.Lang.Object
    {
        internal string ProductType { get; private set; }
        public static Builder NewBuilder() => new Builder();

        public class Builder : Java.Lang.Object
        {
            string _type;
            public Builder SetProductType(string productType) { _type = productType; return this; }
            public QueryPurchasesParams Build() => new QueryPurchasesParams { ProductType = _type };
        }
    }

    public class SkuDetailsParams : Java.Lang.Object
    {
        internal IList<string> Skus { get; private set; }
        public static Builder NewBuilder() => new Builder();

        public class Builder : Java.Lang.Object
        {
            IList<string> _skus = new List<string>();
            string _type;
            public Builder SetSkusList(IList<string> skusList) { _skus = skusList; return this; }
            public Builder SetType(string type) { _type = type; return this; }
            /// <summary>
            /// The type given to SetType is dropped, and a missing type is not checked; the real
            /// builder throws when the SKU type was not set before Build.
            /// </summary>
            public SkuDetailsParams Build() => new SkuDetailsParams { Skus = _skus };
        }
    }
}
