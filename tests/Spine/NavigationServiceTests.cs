/*
 * Starts the app, resolves the navigation service from the bootstrapper's container and pushes the
 * help videos page by its key. It then checks that this page sits on top of the start page, goes
 * back, and checks that only the start page remains.
 */
using DalbeTro.Pages.Settings.Help;
using DalbeTro.Tests.Android;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using Xunit;

namespace DalbeTro.Tests.Spine
{
    /// <summary>Navigation in the started app: the page a key names is pushed on the app's navigation page.</summary>
    [Collection(AndroidHostCollection.Name)]
    public class NavigationServiceTests
    {
        [Fact]
        public void APageOpensForItsKeyAndGoesBack()
        {
            var activity = AndroidHost.StartApp();
            // The page returned here is the baseline for both stack checks below.
            var startPage = AndroidHost.Settle(activity);
            var navigation = App.CommonBootStrapper.Container.Resolve<INavigationService>();

            // Blocks until the navigation task finishes, so the assertions see the completed push.
            AndroidHost.WaitFor(navigation.NavigateToAsync(GlobalConstants.Pages.Settings.Help.HelpVideosPage));

            Assert.IsType<HelpVideosPage>(App.NavigationPage.CurrentPage);
            // Compares in order: the start page at the bottom, the new page on top.
            Assert.Equal(new[] { startPage, App.NavigationPage.CurrentPage }, App.NavigationPage.Navigation.NavigationStack);

            AndroidHost.WaitFor(navigation.GoBack());

            Assert.Same(startPage, App.NavigationPage.CurrentPage);
            Assert.Single(App.NavigationPage.Navigation.NavigationStack);
            AndroidHost.Stop(activity);
        }
    }
}
