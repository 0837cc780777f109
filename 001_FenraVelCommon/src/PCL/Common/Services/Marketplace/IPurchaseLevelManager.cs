/*
 * Declares asynchronous purchase operations keyed by user, family and an instance id string. They
 * cover the app purchase level, fetching purchases from the server, and validating or reassigning
 * a purchase to a family.
 */
using System;
using System.Threading.Tasks;
using FenraVel.Contracts.Enums;
using FenraVel.Models.Setting.Marketplace;

namespace FenraVel.Common.PCL.Common.Services.Marketplace
{
    public interface IPurchaseLevelManager
    {
        Task<AppPurchaseLevelEnum> GetAppPurchaseLevel(Guid userId, bool hasMultipleFamilies, Guid selectedFamilyId, string instanceId);
        Task<bool> GetLatestPurchasesFromServer(string instanceId);
        Task<bool> ValidatePurchaseAndAssignFamily(AppPurchaseLevelEnum purchaseLevel, Guid familyId, string instanceId);
        Task<bool> UpdatePurchaseFamilyAssignment(PurchaseDetail existingLocalPurchase, Guid selectedFamilyFamilyId, string instanceId);
        Task<bool> HasUserPurchased(AppPurchaseLevelEnum purchaseLevel, Guid userId);
    }
}
