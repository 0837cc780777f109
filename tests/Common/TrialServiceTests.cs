/*
 * Checks the trial rules of TrialService against a fresh demo-store settings object, which the
 * constructor builds for every test because xUnit makes a new instance per test. Trials are either
 * started through the service or put straight into the user account's trial list with a back-dated
 * start. The tests then read back the product's TrialState and the level the service reports as
 * active. The shared collection keeps these tests from running beside others that also replace
 * GlobalSettings.AppSettings.
 */
using System;
using System.Collections.Generic;
using FenraVel.Common.PCL.Common.Services;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Marketplace;
using FenraVel.Common.PCL.Models.Setting;
using FenraVel.Models.Setting;
using FenraVel.ViewModels.DemoStores;
using Xunit;

namespace DalbeTro.Tests.Common
{
    /// <summary>
    /// The trial rules: a trial runs for its level's length and then runs out, and grants only the
    /// level it was started for.
    /// </summary>
    [Collection("GlobalSettings")]
    public class TrialServiceTests
    {
        private readonly TrialService _trialService = new TrialService();

        public TrialServiceTests()
        {
            // The rules alone: an app a test before left running would take a started trial's sync
            // message and poll the settings these tests replace (and one sets to null).
            if (DalbeTro.App.Locator != null)
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(DalbeTro.App.Locator);
            // Replaced on every construction, so trials planted by one test never show up in the
            // next.
            GlobalSettings.AppSettings = new ApplicationSettings(new DemoApplicationStore(), null, null, true);
        }

        private static void GiveTrial(AppPurchaseLevelEnum level, int startedDaysAgo)
        {
            var user = GlobalSettings.AppSettings.UserAccount;
            // The account's trial list can be null; it is created on first use so later adds go
            // into the list the service reads.
            user.IAPTrials = user.IAPTrials ?? new List<IAPTrial>();
            // StartedOn is counted back from now; with Health's 7 days, a start 8 days ago is one
            // day past its end.
            user.IAPTrials.Add(new IAPTrial { Id = Guid.NewGuid(), AppPurchaseLevel = level, StartedOn = DateTime.Now.AddDays(-startedDaysAgo) });
        }

        [Fact]
        public async System.Threading.Tasks.Task AStartedTrialRunsAndGrantsOnlyItsLevel()
        {
            var health = new AddOnProduct { AppPurchaseLevelEnum = AppPurchaseLevelEnum.Health, IsTrialAllowed = true };
            // Before any trial exists, a product that allows trials reads as Allowed.
            await _trialService.UpdateTrialProperties(health);
            Assert.Equal(TrialStateEnum.Allowed, health.TrialState);

            Assert.True(await _trialService.StartTrial(health));
            // TrialState is refreshed by calling UpdateTrialProperties again, and the assertions
            // below read that refreshed value.
            await _trialService.UpdateTrialProperties(health);

            Assert.Equal(TrialStateEnum.Running, health.TrialState);
            Assert.Equal(AppPurchaseLevelEnum.Health, await _trialService.GetActiveTrialPurchaseLevel());
        }

        [Fact]
        public async System.Threading.Tasks.Task ATrialRunsOutAfterItsLevelsLength()
        {
            // Health trials last 7 days, ProFamily trials 3.
            GiveTrial(AppPurchaseLevelEnum.Health, 8);
            GiveTrial(AppPurchaseLevelEnum.ProFamily, 4);
            // MilkBank, also 4 days old, is still running, so it is the active level even though
            // ProFamily of the same age has expired.
            GiveTrial(AppPurchaseLevelEnum.MilkBank, 4);

            var health = new AddOnProduct { AppPurchaseLevelEnum = AppPurchaseLevelEnum.Health, IsTrialAllowed = true };
            // IsTrialAllowed is not set here, yet the product is expected to read Expired: the
            // state follows the recorded trial.
            var proFamily = new AddOnProduct { AppPurchaseLevelEnum = AppPurchaseLevelEnum.ProFamily };
            await _trialService.UpdateTrialProperties(health);
            await _trialService.UpdateTrialProperties(proFamily);

            Assert.Equal(TrialStateEnum.Expired, health.TrialState);
            Assert.Equal(TrialStateEnum.Expired, proFamily.TrialState);
            Assert.Equal(AppPurchaseLevelEnum.MilkBank, await _trialService.GetActiveTrialPurchaseLevel());
        }

        [Fact]
        public async System.Threading.Tasks.Task NoTrialWithoutAUserAccount()
        {
            var settings = GlobalSettings.AppSettings;
            GlobalSettings.AppSettings = null;
            var health = new AddOnProduct { AppPurchaseLevelEnum = AppPurchaseLevelEnum.Health, IsTrialAllowed = true };
            try
            {
                Assert.False(await _trialService.StartTrial(health));
                Assert.Equal(AppPurchaseLevelEnum.Unknown, await _trialService.GetActiveTrialPurchaseLevel());
            }
            finally
            {
                // Restored in finally so a failed assertion does not leave later tests in the
                // collection with null settings.
                GlobalSettings.AppSettings = settings;
            }
        }
    }
}
