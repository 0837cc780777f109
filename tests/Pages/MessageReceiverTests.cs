/*
 * Checks taps that the app answers by opening another page: upgrade prompts and offers for a newly
 * signed-up free user, and a milk bank item's details for the demo user. Tests register products
 * with PlayStore before any page that shows prices opens. Each tap goes through Tap, then
 * AndroidHost.Settle gives the page now on top and its type is asserted. Texts collects visible
 * label text through logical children, so assertions can check what a page shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.BillingClient.Api;
using Android.Content;
using Android.OS;
using DalbeTro.Android;
using DalbeTro.Common.CustomControls;
using DalbeTro.Pages.MilkBank;
using DalbeTro.Pages.Settings;
using DalbeTro.Pages.Settings.AppStore;
using DalbeTro.Pages.Settings.AppStore.Parts;
using DalbeTro.Tests.Android;
using FenraVel.Common.PCL.Common.Helpers;
using FenraVel.Common.PCL.ViewModels.Settings;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.ViewModels.DailyActivity;
using Firebase.Analytics;
using Xamarin.Forms;
using Xunit;
using static DalbeTro.Tests.Android.AndroidHost;

namespace DalbeTro.Tests.Pages
{
    /// <summary>
    /// Taps that the app answers through a message: a locked feature's upgrade prompt, a milk bank
    /// inventory row's details.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class MessageReceiverTests
    {
        [Fact]
        public void AFreeUsersLearnMoreOnIllnessAndExportOnBottleFeedingOpenTheUpgradePromptForTheirProduct()
        {
            var activity = SignUp();
            // The products are added before any offer page opens, so the offers and cards that
            // list them find them.
            PlayStore.AddProduct(new ProductDetails("pro", "Pro", "Every add-on", 4_990_000, "USD", "$4.99"));
            PlayStore.AddProduct(new ProductDetails("health", "Health", "Health records", 1_990_000, "USD", "$1.99"));
            PlayStore.AddProduct(new ProductDetails("export", "Export", "Export to a spreadsheet", 990_000, "USD", "$0.99"));

            // Illness is locked: its first showing offers the upgrade; declined, its Learn More offers it again.
            var offer = Assert.IsType<PurchaseAnUpgradePage>(DemoApp.OpenMenuItem(activity, GlobalConstants.Pages.Health.IllnessPage));
            Tap(() => offer.FirstPromptNoThanksCommand.Execute(null));
            var illness = AndroidHost.Settle(activity);
            // The illness page's save button, used on a locked feature, opens the prompt again.
            Tap(() => illness.FindByName<Button>("SaveNewActivityButton").Command.Execute(null));
            offer = Assert.IsType<PurchaseAnUpgradePage>(AndroidHost.Settle(activity));
            // Viewing all upgrades from there picks the Health add-on.
            Tap(() => offer.ViewAllUpgradesCommand.Execute(null));
            var options = Assert.IsType<PurchaseOptionsPage>(AndroidHost.Settle(activity));
            // Coming from Illness, the options page preselects the Health add-on.
            Assert.Equal(AppPurchaseLevelEnum.Health, ((PurchaseAddOnsViewModel)options.BindingContext).SelectedAddOnProduct.AddOnProduct.AppPurchaseLevelEnum);
            Tap(() => options.ClosePageCommand.Execute(null));
            // Declining closes the prompt, so the Bottle Feeding page can be opened next.
            Tap(() => offer.FirstPromptNoThanksCommand.Execute(null));

            // Export on Bottle Feeding offers the upgrade, for the Export add-on.
            var bottle = (BottleFeedingViewModel)DemoApp.OpenMenuItem(activity, GlobalConstants.Pages.DailyActivity.BottleFeedingPage).BindingContext;
            Tap(() => bottle.ExportActivityCommand.Execute(null));
            Assert.IsType<PurchaseAnUpgradePage>(AndroidHost.Settle(activity));
            // The prompt records that it was launched from export, and declining it is not
            // required for export to stay disabled.
            Assert.True(App.Locator.PurchaseAddOnsViewModel.IsLaunchedFromExport);
            Assert.False(GlobalSettings.AddOnFeatures.IsExportEnabled);
            AndroidHost.Stop(activity);
        }

        [Fact]
        public void AFreeUsersTapOnASingleAddOnOnTheUpgradePageOpensItsOfferPageWhoseCardBuysAndGrantsNothing()
        {
            var activity = SignUp();
            PlayStore.AddProduct(new ProductDetails("pro", "Pro", "Every add-on", 4_990_000, "USD", "$4.99"));
            PlayStore.AddProduct(new ProductDetails("health", "Health", "Health records", 1_990_000, "USD", "$1.99"));

            // Buying Health on the Upgrade page offers the Pro upsell on the offer page first.
            var page = Assert.IsType<ProductUpgradeOptionsPage>(DemoApp.Open(activity, GlobalConstants.Pages.ProductUpgradeOptionsPage));
            var vm = App.Locator.PurchaseAddOnsViewModel;
            var health = Assert.Single(vm.AddOnProducts, p => p.AddOnProduct.AppPurchaseLevelEnum == AppPurchaseLevelEnum.Health);
            // Each call sets the selected product before running the purchase command on one tap,
            // so the offer is always opened for Health.
            ProductUpgradePage OpenOffer()
            {
                Tap(() => { vm.SelectedAddOnProduct = health; page.PurchaseOrStartTrialForSelectedProductCommand.Execute(null); });
                return Assert.IsType<ProductUpgradePage>(AndroidHost.Settle(activity));
            }
            var offerPage = OpenOffer();
            var offer = Assert.IsType<UpgradeOfferViewModel>(offerPage.BindingContext);
            Assert.Equal(UpgradeOfferTypeEnum.UpsellFromNonProProduct, offer.UpgradeOfferType);
            Assert.Same(health, offer.SelectedProduct);
            // The busy flag is cleared once the offer page is shown.
            Assert.False(vm.IsBusyDisplayingOffer);

            // It shows the upsell's title and headline, and a card for Health and for Pro with their prices.
            var texts = Texts(offerPage).ToList();
            // The first visible label is the upsell's title, Pro.
            Assert.Equal("Pro", texts.FirstOrDefault());
            Assert.Contains(offer.HeadlineText, texts);
            var cards = Descendants(offerPage).OfType<ProductOfferItem>().Where(c => c.IsVisible).ToList();
            // The visible cards come in order: the chosen Health add-on first, then Pro.
            Assert.Equal(new[] { health.Title, "Pro" }, cards.Select(c => c.BP_Title));
            Assert.Contains("$1.99", Texts(cards[0]));
            Assert.Contains("$4.99", Texts(cards[1]));

            // A tap on Health's card opens the store's purchase screen, which closes unpaid: the offer closes, nothing is granted.
            var analytics = FirebaseAnalytics.GetInstance(null);
            // The event count before the tap lets Skip check only the events logged by this
            // purchase.
            var logged = analytics.Events.Count;
            // The card's only tap recognizer stands for a tap on the card.
            var tap = Descendants(cards[0]).OfType<View>().SelectMany(v => v.GestureRecognizers).OfType<TapGestureRecognizer>().Single();
            Tap(() => tap.Command.Execute(null));
            Assert.IsType<ProductUpgradeOptionsPage>(AndroidHost.Settle(activity));
            Assert.Contains(analytics.Events.Skip(logged), e => e.Parameters?.GetString("Detail") == "PurchaseAddOnCancelled" && e.Parameters.GetString("Product") == "Health");
            // The cancelled purchase leaves the Health flag out of the actual purchase level.
            Assert.False(GlobalSettings.AddOnFeatures.ActualPurchaseLevel.HasFlag(AppPurchaseLevelEnum.Health));

            // Opened again, its close button goes back to the Upgrade page.
            offerPage = OpenOffer();
            Tap(() => Descendants(offerPage).OfType<CloseButtonView>().Single().CloseCommand.Execute(null));
            Assert.IsType<ProductUpgradeOptionsPage>(AndroidHost.Settle(activity));
            AndroidHost.Stop(activity);
        }

        [Fact]
        public void APaidUsersTapOnAMilkBankInventoryRowOpensThatItemsDetails()
        {
            var activity = DemoApp.Start();
            try
            {
                // A deposit made on the deposit page, confirmed.
                var milkBank = Assert.IsType<MilkBankMainPage>(DemoApp.OpenMenuItem(activity, GlobalConstants.Pages.MilkBank.MilkBankMainPage));
                Tap(() => milkBank.MakeADepositCommand.Execute(null));
                AndroidHost.Settle(activity);
                var deposit = App.Locator.MilkBankDepositViewModel;
                // Dialogs are cleared so that the positive answer below goes to the confirmation
                // raised by this save.
                ClearDialogs();
                // The amount is set and the save run in the same tap, so the save sees the amount
                // of 4.
                Tap(() => { deposit.InventoryItem.DepositAmount = 4m; deposit.SaveInventoryItemCommand.Execute(null); });
                Answer(DialogButtonType.Positive);
                Assert.IsType<MilkBankMainPage>(AndroidHost.Settle(activity));

                // The freezer's inventory, and a tap on its row.
                Tap(() => milkBank.ViewFreezerInventoryCommand.Execute(null));
                var inventory = Assert.IsType<MilkBankViewSelectInventoryPage>(AndroidHost.Settle(activity));
                // The deposit above is the freezer's only row.
                var row = Assert.Single(App.Locator.MilkBankViewSelectInventoryViewModel.InventoryItems);
                // Setting SelectedItem works as a tap on the row.
                Tap(() => inventory.SelectedItem = row);

                var details = Assert.IsType<MilkBankViewItemDetailsPage>(AndroidHost.Settle(activity));
                // The details page shows the same item instance as the tapped row, not a copy.
                Assert.Same(row.Item, details.Item);
                Assert.Equal(4m, details.Item.DepositAmount);
                var texts = Texts(details).ToList();
                // Any label containing 4 passes, so this only checks that the amount appears
                // somewhere.
                Assert.Contains(texts, t => t.Contains("4"));
                // Dates are compared in the device's short date format, as the page shows them.
                Assert.Contains(details.Item.DepositedOn.ToDeviceShortDateString(), texts);
                Assert.Contains(details.Item.ExpiresOn.ToDeviceShortDateString(), texts);
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }


        /// <summary>The text of every label shown on the page.</summary>
        private static IEnumerable<string> Texts(Element element) =>
            (element is Label label && label.IsVisible && label.Text != null ? new[] { label.Text } : Array.Empty<string>())
                .Concat(((IElementController)element).LogicalChildren.SelectMany(Texts));
    }
}
