using DalbeTro.Pages.Settings.StartUp;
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
            Assert.Equal(typeof(WelcomePage).Namespace, page.GetType().Namespace);
            Assert.IsNotType<MainPage>(page);
            AndroidHost.Stop(activity);
        }
    }
}
