using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Common.Helpers;
using FenraVel.Common.PCL.Common.Messages;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using FenraVel.Common.PCL.Models.Setting;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Marketplace;
using FenraVel.Models.Setting;


namespace FenraVel.Common.PCL.Common.Services
{
    /// <summary>
    /// Works out each add-on product's trial state from the trials stored on the user account, and
    /// records new trials there. A trial counts as active while the whole days since it started
    /// stay within the length for its purchase level.
    /// </summary>
    public class TrialService : ITrialService
    {
        private const int HealthTrialLength = 7;

        public const int ProTrialLength = 3;

        public Task UpdateTrialProperties(AddOnProduct product)
        {
            // Can't do anything without the user account
            if (GlobalSettings.AppSettings == null || GlobalSettings.AppSettings.UserAccount == null)
                return Task.FromResult(false);

            // Temp hack to force the Pro levels to have a trial
            if(product.AppPurchaseLevelEnum == AppPurchaseLevelEnum.IAPPro || product.AppPurchaseLevelEnum == AppPurchaseLevelEnum.ProFamily)
            {
                product.IsTrialAllowed = true;
            }

            // Update the trial state values only if the product has a trial
            if (product.IsTrialAllowed)
            {
                // Get the trials of the user
                List<IAPTrial> trials = GlobalSettings.AppSettings.UserAccount.IAPTrials;

                // Get all trials that match the purchase level
                if (trials != null && trials.Count > 0)
                {
                    var candidateTrials = trials.Where(t => t.AppPurchaseLevel == product.AppPurchaseLevelEnum).ToList();

                    // If we have an match Trial update all of the properties of the product to match the trials state
                    if (candidateTrials.Count != 0)
                    {
                        // ProFamily gets 3 days and every other level, ProDevice included, gets 7.
                        var trialLength = GetTrialLength(product.AppPurchaseLevelEnum);

                        // Determine if any of the matching trials are still active
                        if (candidateTrials.All(t => Math.Abs((t.StartedOn - DateTime.Now).Days) > trialLength))
                        {
                            product.TrialState = TrialStateEnum.Expired;
                        }
                        else
                        {
                            product.TrialState = TrialStateEnum.Running;

                            // Determine the amount of time remaining on the trial from the trial that as been active the longest
                            product.TrialDaysRemaining = candidateTrials.Where(t => Math.Abs((t.StartedOn - DateTime.Now).Days) <= trialLength)
                                .Max(t => (trialLength - Math.Abs((t.StartedOn - DateTime.Now).Days)));
                        }
                    }
                }

                // If the Trial is Equal to 0 the product has never been tried
                if (product.TrialState == TrialStateEnum.Unknown)
                {
                    // Offer the trial to the user
                    product.TrialState = TrialStateEnum.Allowed;
                }
            }
            
            // Returns a completed task in every path, so callers can't tell from the result
            // whether the account was missing.
            return Task.FromResult(true);
        }

        public Task<bool> StartTrial(AddOnProduct addOnProduct)
        {
            if (addOnProduct.IsTrialAllowed == false)
                return Task.FromResult(false);

            if (GlobalSettings.AppSettings == null || GlobalSettings.AppSettings.UserAccount == null)
                return Task.FromResult(false);

            var user = GlobalSettings.AppSettings.UserAccount;

            // A null trial list is replaced rather than treated as an error, so the first trial on
            // an account can be stored.
            if (user.IAPTrials == null)
                user.IAPTrials = new List<IAPTrial>();

            // The device id is left null when there is no device info or its id is Guid.Empty.
            Guid? deviceInfoId = null;
            var devInfo = GlobalSettings.AppSettings.DeviceInfo;
            if (devInfo != null && devInfo.DeviceInfoId != Guid.Empty)
                deviceInfoId = devInfo.DeviceInfoId;


            // Nothing here checks for an earlier trial at the same level, so calling this again
            // adds another entry.
            user.IAPTrials.Add(new IAPTrial
                               {
                                   Id = Guid.NewGuid(),
                                   StartedOn = DateTime.Now,
                                   AppPurchaseLevel = addOnProduct.AppPurchaseLevelEnum,
                                   ActivatedOnDeviceId = deviceInfoId
                               });

            // The timestamp is updated before saving so the changed account is seen as newer when
            // the sync message below triggers a sync.
            user.LastUpdatedOn = DateTime.Now;
            GlobalSettings.AppSettings.SaveUserAccount();

            Messenger.Default.Send(new SyncUserFamilyAndChildMessage());
            addOnProduct.TrialState = TrialStateEnum.Running;

            return Task.FromResult(true);
        }

        public Task<AppPurchaseLevelEnum> GetActiveTrialPurchaseLevel()
        {
            if (GlobalSettings.AppSettings == null || GlobalSettings.AppSettings.UserAccount == null ||
                GlobalSettings.AppSettings.UserAccount.IAPTrials == null)
            {
                return Task.FromResult(AppPurchaseLevelEnum.Unknown);
            }
            
            var activeTrialLevel = AppPurchaseLevelEnum.Unknown;
            // This uses < where UpdateTrialProperties uses <=. On the last day, at exactly the
            // trial length, a product can show Active with 0 days remaining while this method no
            // longer includes its level.
            foreach (var trial in GlobalSettings.AppSettings.UserAccount.IAPTrials.Where(t => Math.Abs((t.StartedOn - DateTime.Now).Days) < GetTrialLength(t.AppPurchaseLevel)))
            {
                // Active levels are combined through Add, starting from None, so several trials at
                // different levels give one merged value.
                activeTrialLevel = activeTrialLevel.Add(trial.AppPurchaseLevel);
            }

            return Task.FromResult(activeTrialLevel);
        }

        private static int GetTrialLength(AppPurchaseLevelEnum purchaseLevel)
        {
            return purchaseLevel == AppPurchaseLevelEnum.ProFamily ? ProTrialLength : HealthTrialLength;
        }
    }
}
