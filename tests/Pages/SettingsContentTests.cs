using System;
using System.Linq;
using Android.OS;
using DalbeTro.Android;
using DalbeTro.Pages.Settings.Marketing;
using DalbeTro.Tests.Android;
using DalbeTro.XDataService;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Common.PCL.Models.Enums.Setting;
using FenraVel.Common.PCL.ViewModels.Settings.Marketing;
using FenraVel.Common.Services;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Resx;
using FenraVel.ViewModels;
using Xamarin.Forms;
using Xunit;
using static DalbeTro.Tests.Android.AndroidHost;

namespace DalbeTro.Tests.Pages
{
    /// <summary>
    /// Settings and content a signed-up user meets from the start: the main page's start tab and
    /// the marketing inbox.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class SettingsContentTests
    {
        [Fact]
        public void TheStartTabSettingOpensMainPageOnThatTab()
        {
            var activity = SignUp();
            // As the main page settings' start tab picker sets it.
            Tap(() => App.Locator.MainSettingsViewModel.ApplicationSettings.MainPageTabToNavigateOnStartup = MainPageTabTypeEnum.Glance);
            activity = Restart(activity);

            var mainPage = Assert.IsType<MainPage>(AndroidHost.Settle(activity));
            Assert.Equal(Locale_Main.SectionLabel_Glance, mainPage.CurrentPage.Title);
            AndroidHost.Stop(activity);
        }

        [Fact]
        public void AnOpenedMarketingMessageStaysRead()
        {
            var activity = Restart(SignUp());
            var engine = GlobalServices.MarketingEngine;
            // The start's sync gives the new account its Getting Started message (unread).
            Assert.True(WaitFor(() => !GlobalSettings.AppSettings.IsBusySyncing && engine.GetCountOfNewMessages().Result > 0), "no new message");
            var unread = engine.GetCountOfNewMessages().Result;
            // A tap on the main menu's messages item, then on the message.
            Tap(() => App.Locator.ExecuteMenuItem.Execute(App.Locator.Main.MainMenu_MenuItems.Single(m => m.GoToPage == GlobalConstants.Pages.Settings.Marketing.MarketingMessagesPage)));
            var inbox = Assert.IsType<MarketingMessagesPage>(AndroidHost.Settle(activity));
            Assert.True(WaitFor(() => ((MarketingMessagesViewModel)inbox.BindingContext).Messages.Count == unread), "the inbox does not list the messages");
            Tap(() => inbox.FindByName<ListView>("MessagesList").NotifyRowTapped(0, null));
            Assert.IsType<MarketingMessagePage>(AndroidHost.Settle(activity));
            Assert.True(WaitFor(() => engine.GetCountOfNewMessages().Result == unread - 1), "the opened message is still unread");

            // Kept on the device and in the cloud: the next start, which syncs the states, finds it read.
            activity = Restart(activity);
            Assert.Equal(unread - 1, GlobalServices.MarketingEngine.GetCountOfNewMessages().Result);
            // The start's sync sends the state up.
            var user = GlobalSettings.AppSettings.UserAccount;
            var service = new SyncService(ViewModelLocator.ContainerLocator.Container.Resolve<ISerializer>());
            Assert.True(WaitFor(() => service.GetGlobalEntities<MarketingCampaignState>(user.SessionId, "device-2", null, user.UserId).Result
                .Entities?.Count(s => s.ReadOn.HasValue) == 1), "the cloud does not hold the read state");
            AndroidHost.Stop(activity);
        }

        [Fact]
        public void AChildsColourSavedInSettingsIsTheSelectedChildsOnEveryStart()
        {
            var activity = SignUp();
            for (var i = 0; i < 10; i++)
            {
                AndroidHost.Stop(activity);
                AndroidHost.NewProcess();
                activity = AndroidHost.StartApp(freshHome: false);
                var settings = GlobalSettings.AppSettings;
                Assert.Contains(settings.SelectedChild, settings.UserAccount.Families.SelectMany(f => f.Children));
                // As the settings page's child row and the edit page's Save do.
                var vm = App.Locator.MainSettingsViewModel;
                var colour = "#9E4D" + i.ToString("D2");
                Tap(() => { vm.SelectChildToEdit(vm.ActiveChildren.Single()); vm.CopyOfSelectedChildToEdit.Color = colour; });
                AndroidHost.Run(vm.SaveEditSelectedChildCommand);
                Assert.Equal(colour, settings.SelectedChild.Color);
                // Kept before the next start reads it (the stopped app's save runs on a pool thread).
                Assert.True(WaitFor(() => settings.ApplicationSettingsStore.LoadSettings<User>("UserAccount").Families.Single().Children.Single().Color == colour), "the colour was not kept");
            }
            AndroidHost.Stop(activity);
        }

        private static MainActivity Restart(MainActivity activity)
        {
            AndroidHost.Stop(activity);
            AndroidHost.NewProcess();
            activity = AndroidHost.StartApp(freshHome: false);
            AndroidHost.Settle(activity);
            return activity;
        }

    }
}
