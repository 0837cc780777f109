/*
 * Works out the app's purchase level for a freshly signed-in account after store purchases or
 * saved purchase records are added. Each test instance starts its own app in the field
 * initializer, settles it in the constructor and stops it in Dispose, so every xUnit test runs
 * against a newly started app. SignInAsync registers a user and a family and writes them into
 * GlobalSettings and GlobalServices, where PurchaseLevelManager reads them. LevelAsync reads
 * _family and the signed-in account, so it must only be called after SignInAsync.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.BillingClient.Api;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.Common.PCL.Contracts.Models.Authentication;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Common.PCL.Models.Setting;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using FenraVel.DataServiceClient.Contracts;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Marketplace;
using FenraVel.ViewModels;
using Xunit;

namespace DalbeTro.Tests.Android
{
    /// <summary>
    /// The purchase level as the app works it out (PurchaseLevelManager over the Play Billing
    /// stand-in, which holds no purchase but the test's own, and the cloud service stand-in that
    /// validates it), for an account signed in on a freshly started app.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class PurchaseLevelTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the app is already started when
        /// Settle runs.
        /// </summary>
        private readonly global::DalbeTro.Android.MainActivity _activity = AndroidHost.StartApp();
        private Family _family;

        public PurchaseLevelTests()
        {
            // The start flow has run (the welcome page is up) before the account signs in.
            AndroidHost.Settle(_activity);
        }

        /// <summary>
        /// xUnit creates one instance per test and disposes it afterwards, so every test stops the
        /// app it started.
        /// </summary>
        public void Dispose() => AndroidHost.Stop(_activity);

        private async Task SignInAsync()
        {
            var registration = ViewModelLocator.ContainerLocator.Container.Resolve<IRegistrationService>();
            // A random token makes every sign-in a distinct account, so purchases from another
            // test cannot count.
            var auth = new AuthResult(AuthProviderTypeEnum.Google) { IsSuccess = true, Token = "token-" + Guid.NewGuid() };
            var user = await registration.AddUser(new User { UserId = Guid.NewGuid(), Name = "Ann", LastUpdatedOn = DateTime.Now }, auth);
            _family = await registration.AddFamily(user.SessionId,
                new Family { FamilyId = Guid.NewGuid(), Name = "Ann's family", OwnerId = user.UserId, LastUpdatedOn = DateTime.Now });
            // An empty collection, not null, for a family with no children yet.
            _family.Children = new ObservableCollection<Child>();
            user.Families = new ObservableCollection<Family> { _family };
            GlobalSettings.AppSettings.UserAccount = user;
            // A new install id per sign-in; a kept purchase counts only when its InstanceId
            // matches this one, as the second test shows.
            GlobalSettings.AppSettings.DeviceInfo.InstanceId = Guid.NewGuid().ToString();
            GlobalServices.RegistrationService.UserSessionId = user.SessionId;
        }

        private Task<AppPurchaseLevelEnum> LevelAsync()
        {
            var settings = GlobalSettings.AppSettings;
            // The account, the family and the install id are read from settings at call time, so
            // changes made after sign-in are taken into account.
            return GlobalServices.PurchaseLevelManager.GetAppPurchaseLevel(settings.UserAccount.UserId, false, _family.FamilyId, settings.DeviceInfo.InstanceId);
        }

        [Fact]
        public async Task ALevelIsOnlyWhatWasBought()
        {
            await SignInAsync();
            // With nothing bought, the level is Free.
            Assert.Equal(AppPurchaseLevelEnum.Free, await LevelAsync());

            // A Health trial (7 days) that ran out.
            GlobalSettings.AppSettings.UserAccount.IAPTrials = new List<IAPTrial>
            {
                new IAPTrial { Id = Guid.NewGuid(), AppPurchaseLevel = AppPurchaseLevelEnum.Health, StartedOn = DateTime.Now.AddDays(-8) }
            };
            // A trial started 8 days ago with a 7-day length has expired, so the trial service
            // reports no active level (Unknown) and the overall level stays Free.
            Assert.Equal(AppPurchaseLevelEnum.Unknown, await ViewModelLocator.ContainerLocator.Container.Resolve<ITrialService>().GetActiveTrialPurchaseLevel());
            Assert.Equal(AppPurchaseLevelEnum.Free, await LevelAsync());

            // The "health" product is bought in the store and maps to Health.
            PlayStore.AddPurchase("health");
            Assert.Equal(AppPurchaseLevelEnum.Health, await LevelAsync());
            // The server validated it and the phone kept it: the next time it counts from there.
            var kept = (await ViewModelLocator.ContainerLocator.Container.Resolve<IEntityStore<PurchaseDetail>>().LoadAllAsync()).ToEnumerable();
            Assert.Equal(PurchaseStateEnum.Purchased, Assert.Single(kept).State);
            // Asking again still yields Health and does not add a second saved record.
            Assert.Equal(AppPurchaseLevelEnum.Health, await LevelAsync());
        }

        [Fact]
        public async Task AKeptPurchaseCountsOnlyOnItsOwnInstallAndWhilePurchased()
        {
            await SignInAsync();
            var settings = GlobalSettings.AppSettings;
            var kept = ViewModelLocator.ContainerLocator.Container.Resolve<IEntityStore<PurchaseDetail>>();
            async Task Keep(AppPurchaseLevelEnum level, string instanceId, PurchaseStateEnum state) =>
                await kept.SaveAsync(new PurchaseDetail { Id = Guid.NewGuid(), UserId = settings.UserAccount.UserId, AppPurchaseLevel = level,
                                                          InstanceId = instanceId, State = state, TransactionId = Guid.NewGuid().ToString() }, true);

            // Health is saved for another install and is ignored here.
            await Keep(AppPurchaseLevelEnum.Health, "another-install", PurchaseStateEnum.Purchased);
            // Export is on this install but Cancelled, so it is ignored too.
            await Keep(AppPurchaseLevelEnum.Export, settings.DeviceInfo.InstanceId, PurchaseStateEnum.Cancelled);
            await Keep(AppPurchaseLevelEnum.AllStats, settings.DeviceInfo.InstanceId, PurchaseStateEnum.Purchased);

            // Only AllStats is purchased on this install, so the level is exactly AllStats, with
            // nothing combined from the other two records.
            Assert.Equal(AppPurchaseLevelEnum.AllStats, await LevelAsync());
        }

        [Fact]
        public async Task APaymentStillPendingGrantsNothing()
        {
            await SignInAsync();
            // A purchase whose payment is still Pending is present in the store but grants
            // nothing.
            PlayStore.AddPurchase("health", PurchaseState.Pending);

            Assert.Equal(AppPurchaseLevelEnum.Free, await LevelAsync());
        }

        [Fact]
        public async Task AFamilyPurchaseHoldsPro()
        {
            await SignInAsync();
            PlayStore.AddPurchase("profamily");

            // The levels are flags: a "profamily" purchase yields ProFamily combined with IAPPro
            // by bitwise OR, so it includes Pro.
            Assert.Equal(AppPurchaseLevelEnum.ProFamily | AppPurchaseLevelEnum.IAPPro, await LevelAsync());
        }
    }
}
