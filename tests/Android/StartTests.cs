using Xunit;

namespace DalbeTro.Tests.Android
{
    /// <summary>The start: what the app shows when Android starts MainActivity.</summary>
    [Collection(AndroidHostCollection.Name)]
    public class StartTests
    {
        [Fact]
        public void FirstLaunchLandsOnTheStartFlow()
        {
            AndroidHost.UseFreshHome();
            var activity = AndroidHost.StartApp(freshHome: false);

            var page = AndroidHost.Settle(activity);

            Assert.NotNull(page);
            // The welcome and sign-in pages of the start flow.
            Assert.Equal("DalbeTro.Pages.Settings.StartUp", page.GetType().Namespace);
            AndroidHost.Stop(activity);
        }
    }
}
