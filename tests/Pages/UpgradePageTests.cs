using System.Linq;
using Android.BillingClient.Api;
using DalbeTro.Pages.Settings.AppStore;
using DalbeTro.Tests.Android;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using Xamarin.Forms;
using Xunit;

namespace DalbeTro.Tests.Pages
{
    /// <summary>
    /// The Upgrade menu item's page sells the store's add-ons, and a level comes only from a purchase the store made.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class UpgradePageTests
    {
        [Fact]
        public void TheUpgradePageListsTheStoresAddOnsAndAPurchaseTheStoreClosedUnpaidGrantsNothing()
        {
            var activity = DemoApp.Start();
            PlayStore.AddProduct(new ProductDetails("profamily", "Pro Family", "Every add-on, for the family", 9_990_000, "USD", "$9.99"));

            var page = Assert.IsType<ProductUpgradeOptionsPage>(DemoApp.Open(activity, GlobalConstants.Pages.ProductUpgradeOptionsPage));
            var vm = App.Locator.PurchaseAddOnsViewModel;
            var product = Assert.Single(vm.AddOnProducts, p => p.AddOnProduct.AppPurchaseLevelEnum == AppPurchaseLevelEnum.ProFamily);
            Assert.Equal("$9.99", product.AddOnProduct.Price);

            // As a swipe to the product and a tap on its offer card do; the store's purchase screen closes unpaid.
            AndroidHost.WaitFor(Device.InvokeOnMainThreadAsync(() =>
            {
                vm.SelectedAddOnProduct = product;
                page.PurchaseOrStartTrialForSelectedProductCommand.Execute(null);
            }));
            AndroidHost.Settle(activity);

            Assert.False(GlobalSettings.AddOnFeatures.ActualPurchaseLevel.HasFlag(AppPurchaseLevelEnum.ProFamily));
            AndroidHost.Stop(activity);
        }
    }
}
