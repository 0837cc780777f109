using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;
using DalbeTro.Android;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.Common.PCL.ViewModels.Settings.Sharing;
using FenraVel.Common.Services;
using FenraVel.Resx.Settings.Sharing;
using Xamarin.Forms;
using Xunit;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using static DalbeTro.Tests.Android.AndroidHost;

namespace DalbeTro.Tests.Android
{
    /// <summary>A new user's way from the start: sign-up, the end of onboarding, inviting and joining a family.</summary>
    [Collection(AndroidHostCollection.Name)]
    public class SignUpAndSharingTests
    {

        /// <summary>The next start of a signed-up home, on MainPage, with a page of the main menu opened as a tap on it does.</summary>
        internal static MainActivity RestartAndOpen(string key)
        {
            AndroidHost.NewProcess();
            var activity = AndroidHost.StartApp(freshHome: false);
            Assert.IsType<MainPage>(AndroidHost.Settle(activity));
            Tap(() => App.Locator.ExecuteMenuItem.Execute(App.Locator.Main.MainMenu_MenuItems.Single(m => m.GoToPage == key)));
            AndroidHost.Settle(activity);
            return activity;
        }

        /// <summary>The invite form sent for the member by Copy Link; returns the invite code the copied message holds.</summary>
        internal static string CopyInvite(MainActivity activity, InviteMemberViewModel invite, string name)
        {
            Tap(() => { invite.FamilyShare.Name = name; invite.InviteMemberCommand.Execute(MemberInviteTypeEnum.CopyLink); });
            Press(NextDialog(), DialogButtonType.Positive);
            AndroidHost.Settle(activity);
            var clipboard = (ClipboardManager)global::Android.App.Application.Context.GetSystemService(Context.ClipboardService);
            var message = clipboard.PrimaryClip.Text;
            var code = message.Substring(message.IndexOf(Locale_InviteMember.InviteMember_InviteCodePrefix) + Locale_InviteMember.InviteMember_InviteCodePrefix.Length).Split('\n')[0].Trim();
            Assert.False(string.IsNullOrEmpty(code));
            return code;
        }

        [Fact]
        public void AnInviteCodeLetsASecondHomeJoinTheFamilyAndSeeItsChild()
        {
            // Ann invites Bob with the form's defaults and copies the invite.
            AndroidHost.Stop(SignUp("ann.lee@example.com", "Baby"));
            var annHome = Environment.GetEnvironmentVariable("DALBETRO_HOME");
            var activity = RestartAndOpen(GlobalConstants.Pages.Settings.Sharing.ManageSharingPage);
            // The next start knows the policy version accepted at sign-up.
            Assert.Equal(2, GlobalSettings.AppSettings.LastPolicyVersionAccepted);
            Tap(() => App.Locator.ManageSharingViewModel.InviteMemberCommand.Execute(null));
            var invite = Assert.IsType<InviteMemberViewModel>(AndroidHost.Settle(activity).BindingContext);
            // The form's defaults share the child fully: only the blank name is refused, with its own message.
            Tap(() => invite.InviteMemberCommand.Execute(MemberInviteTypeEnum.CopyLink));
            var noName = (AlertDialog)NextDialog();
            Assert.Equal(Locale_InviteMember.Notification_NoName_Caption, noName.Title);
            Press(noName, DialogButtonType.Positive);
            var code = CopyInvite(activity, invite, "Bob");
            AndroidHost.Stop(activity);

            // Bob, on a second home that shares Ann's cloud, has a child of his own and joins by the code.
            AndroidHost.UseFreshHome();
            Directory.CreateSymbolicLink(Path.Combine(Environment.GetEnvironmentVariable("DALBETRO_HOME"), "cloud"), Path.Combine(annHome, "cloud"));
            AndroidHost.Stop(SignUp("bob.ray@example.com", "Kid", freshHome: false));
            activity = RestartAndOpen(GlobalConstants.Pages.Settings.Sharing.ManageSharingPage);
            try
            {
                Tap(() => App.Locator.ManageSharingViewModel.JoinFamilyCommand.Execute(null));
                var join = Assert.IsType<JoinExistingFamilyViewModel>(AndroidHost.Settle(activity).BindingContext);
                Tap(() => { join.InviteCode = "WRONG1"; join.JoinFamilyCommand.Execute(null); });
                var refused = (AlertDialog)NextDialog();
                Assert.Equal(Locale_JoinExistingFamily.Notification_AcceptInviteFailed_Caption, refused.Title);
                Press(refused, DialogButtonType.Positive);

                Tap(() => { join.InviteCode = code; join.JoinFamilyCommand.Execute(null); });
                var options = Assert.IsType<DupChildJoinOptionsViewModel>(AndroidHost.Settle(activity).BindingContext);
                // Bob's Kid is Ann's Baby: the second prompt names the shared baby and its sharer.
                Tap(() => options.ButtonActionCommand.Execute(PromptButtonTypeEnum.SingleFirstYesSame));
                Assert.Equal("Your own profile of this baby will be marked inactive so you see Baby, shared by Ann, instead.", options.SecondInstructions);
                Tap(() => options.ButtonActionCommand.Execute(PromptButtonTypeEnum.SingleSecondInactivateChildProfile));
                Press(NextDialog(), DialogButtonType.Positive);
                AndroidHost.Settle(activity);
                Assert.Contains(GlobalSettings.AppSettings.MemberOfFamilies.SelectMany(f => f.Children), c => c.Name == "Baby");
            }
            finally
            {
                AndroidHost.Stop(activity);
                Environment.SetEnvironmentVariable("DALBETRO_ACCOUNT", null);
            }
        }

        [Fact]
        public void BackFromTheChildStepTheFamilyFormTakesInputAgain()
        {
            // Cara signs up to join a family but has no invite; on the next start she signs in again and is asked to create one.
            Environment.SetEnvironmentVariable("DALBETRO_ACCOUNT", "cara.kim@example.com");
            var activity = AndroidHost.StartApp();
            try
            {
                AndroidHost.Settle(activity);
                Tap(() => App.Locator.StartViewModel.JoinExistingFamilyCommand.Execute(null));
                AndroidHost.Settle(activity);
                Tap(() => App.Locator.SelectSignInMethodViewModel.AuthenticateUser(AuthProviderTypeEnum.Google));
                var register = Assert.IsType<FenraVel.ViewModels.Settings.StartUp.RegisterAccountViewModel>(AndroidHost.Settle(activity).BindingContext);
                Tap(() => register.RegisterAccountCommand.Execute(null));
                Assert.IsType<DalbeTro.Pages.Settings.Sharing.JoinExistingFamilyPage>(AndroidHost.Settle(activity));
                AndroidHost.Stop(activity);

                AndroidHost.NewProcess();
                activity = AndroidHost.StartApp(freshHome: false);
                AndroidHost.Settle(activity);
                Tap(() => App.Locator.StartViewModel.SelectSignInMethodCommand.Execute(null));
                AndroidHost.Settle(activity);
                Tap(() => App.Locator.SelectSignInMethodViewModel.AuthenticateUser(AuthProviderTypeEnum.Google));
                var form = AndroidHost.Settle(activity);
                var create = Assert.IsType<FenraVel.ViewModels.Settings.StartUp.CreateFamilyViewModel>(form.BindingContext);
                Tap(() => { create.FamilyAccount.Name = "Kims"; create.CreateFamilyCommand.Execute(null); });
                Assert.IsType<DalbeTro.Pages.Settings.StartUp.CreateChildPage>(AndroidHost.Settle(activity));
                // Back, as the child page's arrow goes, the form is no longer under the busy overlay.
                AndroidHost.WaitFor(DalbeTro.Tests.Pages.DemoApp.Navigation.GoBack());
                Assert.Same(form, AndroidHost.Settle(activity));
                Assert.False(form.FindByName<Grid>("IsBusyPanel").IsVisible);
            }
            finally
            {
                AndroidHost.Stop(activity);
                Environment.SetEnvironmentVariable("DALBETRO_ACCOUNT", null);
            }
        }

        [Fact]
        public void ACanceledSignInReturnsQuietlyToTheChoiceOfMethod()
        {
            Environment.SetEnvironmentVariable("DALBETRO_ACCOUNT", null);
            var activity = AndroidHost.StartApp();
            try
            {
                AndroidHost.Settle(activity);
                Tap(() => App.Locator.StartViewModel.SelectSignInMethodCommand.Execute(null));
                var choice = AndroidHost.Settle(activity);
                foreach (var provider in new[] { AuthProviderTypeEnum.Facebook, AuthProviderTypeEnum.Google })
                {
                    Tap(() => App.Locator.SelectSignInMethodViewModel.AuthenticateUser(provider));
                    Assert.Same(choice, AndroidHost.Settle(activity));
                    Assert.Null(NextDialog());
                }
            }
            finally
            {
                AndroidHost.Stop(activity);
            }
        }

        [Fact]
        public void DeletingTheProfileEndsOnItsCompletionPageWithTheAppRunning()
        {
            AndroidHost.Stop(SignUp("ann.lee@example.com", "Baby"));
            var activity = RestartAndOpen(GlobalConstants.Pages.Settings.Main.MainSettingsPage);
            try
            {
                var vm = (FenraVel.ViewModels.Settings.Main.MainSettingsViewModel)AndroidHost.Settle(activity).BindingContext;
                Tap(() => vm.DeleteProfileCommand.Execute(null));
                Assert.IsType<DalbeTro.Pages.Settings.Main.Parts.DeleteProfilePage>(AndroidHost.Settle(activity));
                Tap(() => vm.DeleteProfileCommand.Execute("True"));
                Press(NextDialog(), DialogButtonType.Positive);

                Assert.IsType<DalbeTro.Pages.Settings.Main.Parts.DeleteProfileAndDataCompletePage>(AndroidHost.Settle(activity));
                // Telemetry still records, as the app goes on after the deletion.
                GlobalServices.Analytics.TrackError(new Exception("after deletion"), "Profile", "Deleted");
            }
            finally
            {
                AndroidHost.Stop(activity);
                Environment.SetEnvironmentVariable("DALBETRO_ACCOUNT", null);
            }
        }

        [Fact]
        public void OnboardingEndsWhenTheFirstActivityIsSaved()
        {
            var activity = SignUp("ann.lee@example.com", "Baby");
            try
            {
                // Pick the diaper change as a favourite and save: the first-activity page opens, and a diaper is logged there.
                var favorites = App.Locator.SelectFavoriteMenuItemsViewModel;
                var diaper = FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Diaper;
                Tap(() => { favorites.SelectableMenuItems.Single(i => i.MenuItem.MenuItemId == diaper).IsSelected = true; favorites.SaveCommand.Execute(null); });
                Assert.IsType<DalbeTro.Pages.Settings.StartUp.SelectFirstActivityPage>(AndroidHost.Settle(activity));
                Tap(() => App.Locator.ExecuteMenuItem.Execute(App.Locator.Main.FavoriteMenuItems.Single(m => m.MenuItemId == diaper)));
                dynamic vm = AndroidHost.Settle(activity).BindingContext;
                Tap(() => { vm.AddNewActivity.Type = FenraVel.Models.Enums.DiaperChangeTypeEnum.Wet; ((System.Windows.Input.ICommand)vm.SaveNewActivityCommand).Execute(null); });

                // The app lands on the plain MainPage, not on the favourites picker again.
                Assert.IsType<MainPage>(AndroidHost.Settle(activity));
                Assert.False(GlobalSettings.IsOnboarding);
            }
            finally
            {
                AndroidHost.Stop(activity);
                Environment.SetEnvironmentVariable("DALBETRO_ACCOUNT", null);
            }
        }
    }
}
