/*
 * Works out which paid tiers the app holds by merging purchases reported by the app store with
 * purchase records kept in a local store, and keeps that local store in step with the registration
 * engine. GetAppPurchaseLevel is the main path: it reads store purchases, drops local records made
 * for other instances, validates store purchases it has no record of, and folds every qualifying
 * tier into one flags value. ValidatePurchase, the incremental sync and the family reassignment
 * all write to the same local store that GetAppPurchaseLevel and HasUserPurchased read. Failures
 * of store queries and validation are logged to analytics and treated as missing data rather than
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Common.Helpers;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Marketplace;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.Common;
using FenraVel.Models.Setting.Marketplace;

namespace FenraVel.Common.PCL.Common.Services.Marketplace
{
    /// <summary>
    /// Every public method is async and reads or writes the shared local purchase store, so results
    /// depend on the order in which callers sync, validate and query.
    /// </summary>
    public class PurchaseLevelManager : IPurchaseLevelManager
    {
        private readonly IMarketplaceService _marketplaceService;
        /// <summary>
        /// Holds purchase records across all calls; it is pruned per instance in
        /// GetAppPurchaseLevel and filled by validation, sync and family reassignment.
        /// </summary>
        private readonly IEntityStore<PurchaseDetail> _localPurchaseStore;
        private readonly IRegistrationEngine _registrationEngine;

        public PurchaseLevelManager(IMarketplaceService marketplaceService, IEntityStore<PurchaseDetail> localPurchaseStore,
                                    IRegistrationEngine registrationEngine)
        {
            _marketplaceService = marketplaceService;
            _localPurchaseStore = localPurchaseStore;
            _registrationEngine = registrationEngine;
        }

        /// <summary>
        /// Builds the result by adding tier flags with EnumFlagHelpers.Add, starting from Unknown;
        /// if nothing is added the answer is Free, and a ProFamily grant also grants IAPPro.
        /// </summary>
        public async Task<AppPurchaseLevelEnum> GetAppPurchaseLevel(Guid userId, bool hasMultipleFamilies, Guid selectedFamilyId,
                                                                    string instanceId)
        {
            var purchaseLevel = AppPurchaseLevelEnum.Unknown;

            #region App Store Purchases

            // Stays null when the store query throws, so only local records can grant a tier in
            // that case.
            List<PurchaseResultFromQuery> appStorePurchases = null;
            try {
                appStorePurchases = await _marketplaceService.GetAppStorePurchases()
                                                             .ConfigureAwait(false);
            }
            catch (Exception ex) {
                GlobalServices.Analytics.TrackError(ex, "method", "GetAppPurchaseLevel.GetAppStorePurchases", true);
                GlobalServices.Analytics.TrackEvent("ErrorPurchaseLevelManager",
                                                    "GetAppPurchaseLevel.GetAppStorePurchases",
                                                    new Dictionary<string, string> {
                        {"Error", ex.GetInnerMostExceptionMessage()},
                        {"Location", "1"}
                    });
            }

            #endregion

            #region Local Database Stored Purchases

            // The observable returned by the store is turned into a list so entries can be removed
            // from it below without reloading.
            var purchaseDetailList = (await _localPurchaseStore.LoadAllAsync()
                                                               .ConfigureAwait(false)).ToEnumerable()
                                                                                      .ToList();

            // Remove purchases stored for another instance.
            foreach (var otherInstancePurchase in purchaseDetailList.Where(purchaseDetail => purchaseDetail.InstanceId != instanceId)
                                                                    .ToList()) {
                // The Where result is copied with ToList first, because removing from
                // purchaseDetailList while enumerating it directly would throw; each record leaves
                // both the store and the in-memory list.
                await _localPurchaseStore.DeleteAsync(otherInstancePurchase.Id, true)
                                         .ConfigureAwait(false);
                purchaseDetailList.Remove(otherInstancePurchase);
            }

            if (appStorePurchases != null) {
                foreach (var purchase in appStorePurchases) {
                    // Matches on transaction id and takes only the first local record with that
                    // id.
                    var localPurchaseDetail = purchaseDetailList.FirstOrDefault(p => p.TransactionId == purchase.TransactionId);

                    if(localPurchaseDetail != null) {
                        // Don't do anything to purchase detail status

                        if(localPurchaseDetail.State == PurchaseStateEnum.Purchased) {
                            // A known transaction is never revalidated; it counts only when its
                            // local state is Purchased, otherwise it adds nothing.
                            purchaseLevel = EnumFlagHelpers.Add(purchaseLevel, localPurchaseDetail.AppPurchaseLevel);
                        }

                        continue;
                    }
                    
                    // Family is Not Selected. Show Family Selection Screen
                    if(hasMultipleFamilies && purchase.PurchaseLevel == AppPurchaseLevelEnum.ProFamily) {
                        // With several families a ProFamily purchase cannot be bound to one yet,
                        // so it is neither validated nor counted in this pass.
                        Messenger.Default.Send(new SelectFamilyForFamilyIAPMessage(purchase.PurchaseLevel));
                        
                        continue;
                    }

                    PurchaseDetail purchaseDetail = null;

                    try {
                        // On success ValidatePurchase has already saved the returned record
                        // locally, but purchaseDetailList was loaded earlier and does not contain
                        // it.
                        purchaseDetail = await ValidatePurchase(purchase, selectedFamilyId, instanceId)
                                                .ConfigureAwait(false);
                    }
                    catch (Exception ex) {
                        GlobalServices.Analytics.TrackError(ex, "method", "GetAppPurchaseLevel.ValidatePurchase",
                                                            true);
                        GlobalServices.Analytics.TrackEvent("ErrorPurchaseLevelManager",
                                                            "GetAppPurchaseLevel.ValidatePurchase",
                                                            new Dictionary<string, string> {
                        {"Error", ex.GetInnerMostExceptionMessage()},
                        {"Location", "2"}
                    });
                    }

                    // Only add purchase if it's active on server or purchase is new on server (not yet validated).
                    if (purchaseDetail != null || (DateTime.UtcNow - purchase.PurchaseDateTime).Days <= 2) {
                        // A purchase that failed validation or threw still counts within a grace
                        // window: Days is truncated, so a purchase 2 days 23 hours old gives 2 and
                        // counts, while one 3 days old gives 3 and does not.
                        purchaseLevel = EnumFlagHelpers.Add(purchaseLevel, purchase.PurchaseLevel);
                        purchaseDetail = null;
                    }
                }
            }

            // Local records grant a tier when they belong to the user or the selected family and
            // are Purchased; the HasFlag check skips tiers already present, such as those added
            // from matched store purchases.
            foreach (var existingPurchseDetail in purchaseDetailList) {
                if ((existingPurchseDetail.UserId == userId || existingPurchseDetail.FamilyId == selectedFamilyId) &&
                    existingPurchseDetail.State == PurchaseStateEnum.Purchased &&
                    !purchaseLevel.HasFlag(existingPurchseDetail.AppPurchaseLevel))
                {
                    purchaseLevel = EnumFlagHelpers.Add(purchaseLevel, existingPurchseDetail.AppPurchaseLevel);
                }
            }

            #endregion

            // Example: a sole ProFamily grant returns ProFamily plus IAPPro; no grant at all
            // returns Free.
            if (purchaseLevel == AppPurchaseLevelEnum.Unknown) {
                purchaseLevel = AppPurchaseLevelEnum.Free;
            }
            else if (EnumFlagHelpers.Has(purchaseLevel, AppPurchaseLevelEnum.ProFamily)) {
                purchaseLevel = EnumFlagHelpers.Add(purchaseLevel, AppPurchaseLevelEnum.IAPPro);
            }

            return purchaseLevel;
        }

        /// <summary>
        /// Returns null and saves nothing when the engine returns null; exceptions from the engine
        /// or the save are not caught here, so each caller wraps this call.
        /// </summary>
        private async Task<PurchaseDetail> ValidatePurchase(PurchaseResultFromQuery purchase, Guid familyId,
                                                     string instanceId)
        {
            var response = await _registrationEngine.ValidatePurchase(purchase, familyId, instanceId)
                                                    .ConfigureAwait(false);

            if (response == null) {
                return null;
            }

            // Save to Local Store.
            await _localPurchaseStore.SaveAsync(response, true)
                                     .ConfigureAwait(false);

            return response;
        }

        /// <summary>
        /// Pulls purchase changes since the stored sync time and applies them locally, returning
        /// true only when something was saved or deleted; an exception from GetPurchaseDetails
        /// gives false, while store errors propagate.
        /// </summary>
        public async Task<bool> GetLatestPurchasesFromServer(string instanceId)
        {
            var lastSyncedOn = await _localPurchaseStore.GetLastSyncedOnAsync()
                                                        .ConfigureAwait(false);

            SyncQueryResponse<PurchaseDetail> response;
            try {
                response = await _registrationEngine.GetPurchaseDetails(instanceId, lastSyncedOn)
                                                    .ConfigureAwait(false);
            }
            catch (Exception ex) {
                GlobalServices.Analytics.TrackError(ex, "method",
                                                    "GetLatestPurchasesFromServer.GetPurchaseDetails",
                                                    true);
                return false;
            }

            // A response carrying an Exception is a reported failure, handled like a missing
            // response and leaving local data untouched.
            if (response == null || response.Exception != null) {
                return false;
            }

            var newDataProcessed = false;
            if (response.Entities != null && response.Entities.Count > 0)
            {
                foreach (var purchaseDetail in response.Entities)
                {
                    await _localPurchaseStore.SaveAsync(purchaseDetail, true)
                                             .ConfigureAwait(false);
                    newDataProcessed = true;
                }
            }

            if (response.DeletedIds != null && response.DeletedIds.Count > 0) {
                foreach (var deletedId in response.DeletedIds) {
                    // The record is loaded before deletion so its transaction id can be used to
                    // remove the matching app store purchase; if no local record exists, only the
                    // local delete runs.
                    var purchaseDetail = await _localPurchaseStore.LoadAsync(deletedId).ConfigureAwait(false);

                    if (purchaseDetail != null) {
                        await _marketplaceService.DeleteAppStorePurchase(purchaseDetail.TransactionId)
                                                 .ConfigureAwait(false);
                    }

                    await _localPurchaseStore.DeleteAsync(deletedId, true)
                                             .ConfigureAwait(false);
                    newDataProcessed = true;
                }
            }
            
            if (newDataProcessed) {
                // The sync time moves forward only after every write succeeded, so an empty
                // response or a write that throws midway makes the next call ask for the same
                // window again.
                await _localPurchaseStore.SaveLastSyncedOnAsync(response.LastSyncedOn)
                                         .ConfigureAwait(false);
            }

            return newDataProcessed;
        }

        /// <summary>
        /// Validates the first store purchase whose tier equals purchaseLevel exactly against the
        /// given family; true means the engine returned a record, which ValidatePurchase has saved.
        /// </summary>
        public async Task<bool> ValidatePurchaseAndAssignFamily(AppPurchaseLevelEnum purchaseLevel, Guid familyId,
                                                                string instanceId)
        {
            List<PurchaseResultFromQuery> appStorePurchases = null;
            try {
                appStorePurchases = await _marketplaceService.GetAppStorePurchases()
                                                             .ConfigureAwait(false);
            }
            catch (Exception ex) {
                GlobalServices.Analytics.TrackError(ex, "method", "ValidatePurchaseAndAssignFamily.GetAppStorePurchases", true);
            }
            
            if (appStorePurchases != null) {
                // Exact equality means a store purchase carrying combined flags does not match a
                // single requested tier.
                var validPurchase = appStorePurchases.FirstOrDefault(p => p.PurchaseLevel == purchaseLevel);

                if (validPurchase == null) {
                    return false;
                }

                PurchaseDetail localPurchaseDetail = null;
                try {
                    localPurchaseDetail = await ValidatePurchase(validPurchase, familyId, instanceId)
                                              .ConfigureAwait(false);
                }
                catch (Exception ex) {
                    GlobalServices.Analytics.TrackError(ex, "method", "ValidatePurchaseAndAssignFamily.ValidatePurchase", true);
                }

                // Validation errors are logged and reported as false, the same as a null response.
                return localPurchaseDetail != null;
            }

            return false;
        }

        /// <summary>
        /// Moves a purchase to another family through the registration engine and mirrors the
        /// returned changes locally; the response is used without a null check.
        /// </summary>
        public async Task<bool> UpdatePurchaseFamilyAssignment(PurchaseDetail purchase, Guid familyId, string instanceId)
        {
            var response = await _registrationEngine.ReassignFamilyOnPurchaseDetail(purchase, familyId, instanceId).ConfigureAwait(false);

            // On failure nothing is written, so the local store keeps the old assignment.
            if (!response.IsSuccess) {
                return false;
            }
            
            if (response.DeletedIds != null) {
                foreach (var idToDelete in response.DeletedIds) {
                    // Deletions run before saves, so a record that appears in both lists ends up
                    // saved.
                    await _localPurchaseStore.DeleteAsync(p => p.Id == idToDelete).ConfigureAwait(false);
                }
            }

            if (response.Entities != null) {
                foreach (var purchaseDetail in response.Entities) {
                    await _localPurchaseStore.SaveAsync(purchaseDetail, true).ConfigureAwait(false);
                }
            }

            return true;
        }

        /// <summary>
        /// A store purchase of the exact tier answers true for any user, while local records must
        /// also belong to userId.
        /// </summary>
        public async Task<bool> HasUserPurchased(AppPurchaseLevelEnum purchaseLevel, Guid userId)
        {
            List<PurchaseResultFromQuery> appStorePurchases = null;
            try {
                appStorePurchases = await _marketplaceService.GetAppStorePurchases()
                                                             .ConfigureAwait(false);
            }
            catch (Exception ex) {
                GlobalServices.Analytics.TrackError(ex, "method", "GetAppPurchaseLevel.GetAppStorePurchases", true);
            }

            if (appStorePurchases != null && appStorePurchases.Any(p => p != null && p.PurchaseLevel == purchaseLevel)) {
                return true;
            }

            // Reached when the store query failed, returned nothing, or held no purchase of that
            // tier.
            var purchaseDetailList = (await _localPurchaseStore.LoadAsync(p => p != null && p.AppPurchaseLevel == purchaseLevel && p.UserId == userId)
                                                               .ConfigureAwait(false)).ToEnumerable().ToList();
            
            if(purchaseDetailList.Any()) {
                return true;
            }

            return false;
        }
    }
}
