/*
 * Turns the billing library's purchase-history callback into a task result. An OK response
 * completes the task with the number of distinct SKUs in the history. Any other code is tracked
 * through analytics and faults the task with a MarketplaceServiceException. The task reference is
 * dropped after either outcome, so later callbacks leave it alone.
 */
using Android.BillingClient.Api;
using FenraVel;
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using FenraVel.Common.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DalbeTro.Android.Services
{
    public class PurchaseHistoryResponseListener : Java.Lang.Object, IPurchaseHistoryResponseListener
    {
        private TaskCompletionSource<int> _tcs;

        public PurchaseHistoryResponseListener(TaskCompletionSource<int> tcs)
        {
            _tcs = tcs;
        }

        public void OnPurchaseHistoryResponse(BillingResult result, IList<PurchaseHistoryRecord> history)
        {
            if (result.ResponseCode != BillingResponseCode.Ok)
            {
                var ex = new MarketplaceServiceException($"OnPurchaseHistoryResponse | ResponseCode : {result.ResponseCode} | Message : {result.DebugMessage}", null, string.Empty);
                GlobalServices.Analytics.TrackError(ex, "OnPurchasesUpdated", $"_tcs has value: {(_tcs != null)}");
                _tcs?.TrySetException(ex);
                ClearTcs();
                return;
            }

            // Records with the SKUs A, A and B give a result of 2. TrySetResult does not throw if
            // the task is already complete.
            _tcs?.TrySetResult(history.Select(p => p.Sku).Distinct().Count());
            ClearTcs();
        }

        public void ClearTcs()
        {
            _tcs = null;
        }
    }
}
