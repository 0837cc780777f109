/*
 * Starts the demo app, opens the health hub and reads the MenuItem list bound to its MenuItemsList
 * view, which must include the allergy page and hold only health items. A tap on the allergy row
 * is raised on the main thread, and the page the activity settles on must be the allergy page; the
 * app is stopped in finally either way.
 */
using System.Linq;
using DalbeTro.Tests.Android;
using FenraVel.Common.Services;
using FenraVel.Models.Enums;
using MenuItem = FenraVel.Models.Setting.MenuItem;
using Xamarin.Forms;
using Xunit;

namespace DalbeTro.Tests.Pages
{
    /// <summary>A section hub lists its section's menu items, and a tap on one opens its page.</summary>
    [Collection(AndroidHostCollection.Name)]
    public class SectionHubTests
    {
        [Fact]
        public void TappingAnItemOfTheHealthHubOpensItsPage()
        {
            var activity = DemoApp.Start();
            try
            {
                var hub = DemoApp.Open(activity, GlobalConstants.Pages.Health.HealthMainPage);
                var list = hub.FindByName<ListView>("MenuItemsList");
                // Cast throws if the list is bound to items of any other type than MenuItem.
                var items = list.ItemsSource.Cast<MenuItem>().ToList();
                Assert.Contains(items, i => i.GoToPage == GlobalConstants.Pages.Health.AllergyPage);
                Assert.All(items, i => Assert.Equal(MenuItemTypes.Health, i.MenuItemType));

                // As a tap on the allergy row raises it.
                Device.InvokeOnMainThreadAsync(() => list.NotifyRowTapped(items.FindIndex(i => i.GoToPage == GlobalConstants.Pages.Health.AllergyPage))).Wait();

                Assert.Equal("AllergyPage", AndroidHost.Settle(activity).GetType().Name);
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }
    }
}
