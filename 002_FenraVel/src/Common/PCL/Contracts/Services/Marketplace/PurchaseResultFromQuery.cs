/*
 * One purchase record returned by an app store query, the item type of
 * IMarketplaceService.GetAppStorePurchases.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Contracts.Enums;

namespace FenraVel.Common.PCL.Contracts.Services.Marketplace
{
    [DataContract(Name = "PurchaseResultFromQuery", Namespace = "http://schemas.example/FenraVel")]
    public class PurchaseResultFromQuery
    {
        /// <summary>
        /// Only DataMember properties serialize under this contract name and namespace; AppStore
        /// follows its own enum contract, so it appears as a numeric string, while PurchaseLevel
        /// serializes by member name.
        /// </summary>
        [DataMember] public AppStoreEnum AppStore { get; set; }
        [DataMember] public DateTime PurchaseDateTime { get; set; }
        [DataMember] public string TransactionId { get; set; }
        [DataMember] public string Receipt { get; set; }
        [DataMember] public string Signature { get; set; }
        [DataMember] public string Sku { get; set; }
        [DataMember] public AppPurchaseLevelEnum PurchaseLevel { get; set; }
    }
}
