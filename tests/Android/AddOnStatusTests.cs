using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Android.BillingClient.Api;
using Android.OS;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.Common.PCL.Contracts.Models.Authentication;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.DataServiceClient.Contracts;
using FenraVel.Models.Setting;
using FenraVel.Common.PCL.Models.Setting;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Messages;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace DalbeTro.Tests.Android
{
    /// <summary>
    /// What was bought reaches the running app: the app's add-on refresh puts the purchase level in
    /// force and the main menu's favourites lock or unlock by it.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class AddOnStatusTests : IDisposable
    {
        private readonly global::DalbeTro.Android.MainActivity _activity;

        public AddOnStatusTests()
        {
            // A phone starts each run in a new process: no demo and no start-up left by an app run before.
            GlobalSettings.IsDemoVersion = false;
            GlobalSettings.IsInitialized = false;
            _activity = AndroidHost.StartApp();
            AndroidHost.Settle(_activity);
        }

        public void Dispose()
        {
            AndroidHost.Stop(_activity);
            ForgetLevel();
        }

        /// <summary>The levels are process-wide; a new process starts with none worked out.</summary>
        private static void ForgetLevel()
        {
            GlobalSettings.AddOnFeatures.ActualPurchaseLevel = AppPurchaseLevelEnum.Unknown;
            GlobalSettings.AddOnFeatures.EffectivePurchaseLevel = AppPurchaseLevelEnum.Unknown;
        }

        /// <summary>
        /// An account with a child and Illness among its favourites is signed in and the main menu is up;
        /// then the app refreshes its add-on status, as it does after a purchase.
        /// </summary>
        private FenraVel.Models.Setting.MenuItem IllnessAfterTheRefresh(List<IAPTrial> trials = null)
        {
            var registration = ViewModelLocator.ContainerLocator.Container.Resolve<IRegistrationService>();
            var auth = new AuthResult(AuthProviderTypeEnum.Google) { IsSuccess = true, Token = "token-" + Guid.NewGuid() };
            var user = registration.AddUser(new User { UserId = Guid.NewGuid(), Name = "Ann", LastUpdatedOn = DateTime.Now }, auth).Result;
            var family = registration.AddFamily(user.SessionId,
                new Family { FamilyId = Guid.NewGuid(), Name = "Ann's family", OwnerId = user.UserId, LastUpdatedOn = DateTime.Now }).Result;
            family.Children = new ObservableCollection<Child>
            {
                new Child { ChildId = Guid.NewGuid(), FamilyId = family.FamilyId, Name = "Bo", BirthDate = DateTime.Today.AddMonths(-2) }
            };
            user.Families = new ObservableCollection<Family> { family };
            user.IAPTrials = trials;
            var settings = GlobalSettings.AppSettings;
            settings.UserAccount = user;
            settings.DeviceInfo.InstanceId = Guid.NewGuid().ToString();
            GlobalServices.RegistrationService.UserSessionId = user.SessionId;
            settings.SelectedFamily = family;
            settings.SelectedChild = family.Children[0];
            settings.FavoriteMenuItemParts = new List<MenuItemPart> { new MenuItemPart { MenuItemId = ValidMenuItems.Illness, Rank = 1 } };
            var illness = App.Locator.Main.FavoriteMenuItems.Single(i => i.MenuItemId == ValidMenuItems.Illness);

            ForgetLevel();
            // The menu's locks are set when the app's PaidStatusChangedMessage for this refresh arrives.
            var paidStatusChanged = new ManualResetEventSlim();
            var waiter = new object();
            Messenger.Default.Register<PaidStatusChangedMessage>(waiter, m =>
            {
                if (GlobalSettings.AddOnFeatures.ActualPurchaseLevel != AppPurchaseLevelEnum.Unknown)
                    paidStatusChanged.Set();
            });
            Messenger.Default.Send(new RefreshAddOnStatusMessage(false));
            paidStatusChanged.Wait(TimeSpan.FromSeconds(30));
            Messenger.Default.Unregister<PaidStatusChangedMessage>(waiter);
            Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(10));
            return illness;
        }

        [Fact]
        public void AHealthPurchaseUnlocksHealthItemsOnceTheAppRefreshes()
        {
            PlayStore.AddPurchase("health");

            Assert.False(IllnessAfterTheRefresh().ShowUpgradeLock);
            Assert.True(GlobalSettings.AddOnFeatures.IsHealthEnabled);
        }

        [Fact]
        public void WithNothingBoughtHealthItemsStayLocked()
        {
            Assert.True(IllnessAfterTheRefresh().ShowUpgradeLock);
            Assert.Equal(AppPurchaseLevelEnum.Free, GlobalSettings.AddOnFeatures.EffectivePurchaseLevel);
        }

        [Fact]
        public void ARunningTrialUnlocksWhileItRunsButCountsAsNothingBought()
        {
            var trial = new IAPTrial { Id = Guid.NewGuid(), AppPurchaseLevel = AppPurchaseLevelEnum.Health, StartedOn = DateTime.Now.AddDays(-1) };

            Assert.False(IllnessAfterTheRefresh(new List<IAPTrial> { trial }).ShowUpgradeLock);
            Assert.Equal(AppPurchaseLevelEnum.Free, GlobalSettings.AddOnFeatures.ActualPurchaseLevel);
        }
    }
}
