using System;
using System.Linq;
using Android.Content;
using Android.OS;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.ViewModels.Settings.StartUp;
using Xamarin.Forms;
using Xunit;
using static DalbeTro.Tests.Android.AndroidHost;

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

        [Fact]
        public void ASetUpProfileLandsOnMainPage()
        {
            var account = Environment.GetEnvironmentVariable("DALBETRO_ACCOUNT");
            Environment.SetEnvironmentVariable("DALBETRO_ACCOUNT", "ann.lee@example.com");
            try
            {
                // The start flow, as a person taps through it: sign in with Google, register the account
                // and family on the form the Google profile fills, name the first child.
                var activity = AndroidHost.StartApp();
                AndroidHost.Settle(activity);
                Tap(() => App.Locator.StartViewModel.SelectSignInMethodCommand.Execute(null));
                AndroidHost.Settle(activity);
                Tap(() => App.Locator.SelectSignInMethodViewModel.AuthenticateUser(AuthProviderTypeEnum.Google));
                var register = Assert.IsType<RegisterAccountViewModel>(AndroidHost.Settle(activity).BindingContext);
                Assert.Equal("Lee", register.FamilyAccount.Name);
                Tap(() => register.RegisterAccountCommand.Execute(null));
                var child = Assert.IsType<CreateChildViewModel>(AndroidHost.Settle(activity).BindingContext);
                Tap(() => { child.ChildAccount.Name = "Baby"; child.AllDoneCommand.Execute(null); });
                // Pick the baby's colour and background first? No.
                var prompt = NextDialog();
                Assert.NotNull(prompt);
                Tap(() => prompt.GetButton((int)DialogButtonType.Negative).PerformClick());
                // MainPage opens, and during onboarding it opens the favourites picker over itself.
                Assert.IsType<DalbeTro.Pages.Settings.EditFavoritesPage>(AndroidHost.Settle(activity));
                AndroidHost.Stop(activity);

                // The next start finds the profile in the home and lands on MainPage with its tabs.
                AndroidHost.NewProcess();
                activity = AndroidHost.StartApp(freshHome: false);
                var mainPage = Assert.IsType<MainPage>(AndroidHost.Settle(activity));
                Assert.Equal("Baby", mainPage.Title);
                Assert.Equal(4, mainPage.Children.Count(c => !string.IsNullOrEmpty(c.Title)));
                AndroidHost.Stop(activity);
            }
            finally
            {
                Environment.SetEnvironmentVariable("DALBETRO_ACCOUNT", account);
            }
        }

    }
}