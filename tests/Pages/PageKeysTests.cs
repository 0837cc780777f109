using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.BillingClient.Api;
using Android.Content;
using Android.OS;
using DalbeTro.Android;
using DalbeTro.Tests.Android;
using FenraVel.Common.PCL.ViewModels.Settings.Sharing;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.Health;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Base.Interfaces;
using Xamarin.Forms;
using Xunit;
using static DalbeTro.Tests.Android.AndroidHost;

namespace DalbeTro.Tests.Pages
{
    /// <summary>
    /// Every page key opens its page, bound to its view model, from the demo set up as a user sets it up.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class PageKeysTests
    {
        /// <summary>Every key of GlobalConstants.Pages, from its nested classes.</summary>
        private static IEnumerable<string> PageKeys(Type type) =>
            type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(null))
                .Concat(type.GetNestedTypes().SelectMany(PageKeys));

        /// <summary>
        /// The keys whose page has another name; every other key names its page class.
        /// </summary>
        private static readonly Dictionary<string, string> PagesUnderAnotherName = new Dictionary<string, string>
        {
            { GlobalConstants.Pages.SelectFavoriteMenuItemsPage, "EditFavoritesPage" },
            { GlobalConstants.Pages.Settings.StartUp.SelectSignInMethodPageAsRoot, "SelectSignInMethodPage" },
            { GlobalConstants.Pages.Settings.StartUp.RegisterPage, "RegisterAccountPage" },
            { GlobalConstants.Pages.Health.GrowthPercentilePage, "GrowthPage" },
            { GlobalConstants.Pages.MilkBank.MilkBankSettingsPage, "MilkBankMainSettingsPage" },
            { GlobalConstants.Pages.DailyActivity.DailyActivityMainPage, "DailyActivityMainPage" },
            { GlobalConstants.Pages.BabyCare.BabyCareMainPage, "BabyCareMainPage" },
        };

        /// <summary>
        /// Pages that bind no view model of their own: the start page's panel holds its view model,
        /// the help and farewell pages show fixed text, and the export page takes the view model of
        /// the activity page that opens it.
        /// </summary>
        private static readonly HashSet<string> PagesWithoutOwnViewModel = new HashSet<string>
        {
            "StartPage", "HelpMainPage", "HelpVideosPage", "DeleteProfileAndDataCompletePage", "ExportActivityDataPage"
        };

        [Fact]
        public void EveryPageKeyOpensItsPageWithItsViewModel()
        {
            var activity = DemoApp.Start();
            try
            {
                foreach (var key in PageKeys(typeof(GlobalConstants.Pages)).Distinct())
                {
                    var page = key == GlobalConstants.Pages.ProFamilyAssignmentPage ? OpenFamilyAssignment(activity) : DemoApp.Open(activity, key);

                    Assert.Equal(PagesUnderAnotherName.TryGetValue(key, out var name) ? name : key, page.GetType().Name);
                    if (!PagesWithoutOwnViewModel.Contains(page.GetType().Name))
                    {
                        Assert.True(page.BindingContext != null, key + " opened with no view model");
                    }
                }
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        /// <summary>
        /// The family-assignment page needs its view model's data first: the app opens it through
        /// the message a family-wide purchase sends, which prepares the view model and navigates.
        /// </summary>
        private static Page OpenFamilyAssignment(MainActivity activity)
        {
            Device.BeginInvokeOnMainThread(() => GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new FenraVel.Common.PCL.Common.Messages.SelectFamilyForFamilyIAPMessage(AppPurchaseLevelEnum.ProFamily)));
            return AndroidHost.Settle(activity);
        }

        /// <summary>
        /// A row of every list of every page key's page, with data made through the app: a signed-up profile with an
        /// entry of each kind, an event, a milk bank item and its withdrawal, an accepted share and a pending invite.
        /// </summary>
        [Fact]
        public void EveryListTemplateOfEveryPageBuildsARowForItsItems()
        {
            var failures = new List<string>();
            // Ann, a Pro user (the store holds her purchase), signs up and picks every favourite.
            AndroidHost.UseFreshHome();
            var annHome = Environment.GetEnvironmentVariable("DALBETRO_HOME");
            PlayStore.AddPurchase("pro");
            var activity = SignUp("ann.lee@example.com", "Baby", freshHome: false);
            try
            {
                var favorites = App.Locator.SelectFavoriteMenuItemsViewModel;
                Tap(() =>
                {
                    foreach (var item in favorites.SelectableMenuItems)
                        item.IsSelected = true;
                    favorites.RefreshSortingItems();
                    favorites.SaveCommand.Execute(null);
                });
                AndroidHost.Settle(activity);
                // An entry of each kind, each saved on its page (the first one ends the onboarding).
                var entries = new Dictionary<string, Action<dynamic>>(ActivityPagesTests.ActivityKeys)
                {
                    { GlobalConstants.Pages.BabyCare.BathTimePage, a => a.BathType = FenraVel.Models.Enums.BabyCare.BathTimeTypeEnum.HeadAndBody },
                    { GlobalConstants.Pages.BabyCare.MassagePage, a => a.IsMassageTypeLegs = true },
                    { GlobalConstants.Pages.BabyCare.NailClippingPage, a => a.IsClippingTypeHands = true },
                };
                foreach (var entry in entries)
                {
                    dynamic vm = DemoApp.OpenMenuItem(activity, entry.Key).BindingContext;
                    entry.Value(vm.AddNewActivity);
                    Run((System.Windows.Input.ICommand)vm.SaveNewActivityCommand);
                    AndroidHost.Settle(activity);
                }
                Assert.False(GlobalSettings.IsOnboarding);
                // An event, on the events page's Add.
                var eventPage = EventReminderTests.AddEvent(activity, e => e.Event.CustomLabel = "Bottle");
                EventReminderTests.Save(activity, (FenraVel.Common.PCL.ViewModels.Events.AddEditEventViewModel)eventPage.BindingContext);
                // A deposit in the freezer; its inventory as the milk bank page's freezer tile opens it, then a
                // withdrawal of the item, as the withdrawal page makes one for an item picked on it.
                var frozen = HealthAndMilkBankTests.Deposit(activity, FenraVel.Models.Enums.MilkBank.InventoryLocationEnum.Freezer, 4m);
                var milkBank = (DalbeTro.Pages.MilkBank.MilkBankMainPage)DemoApp.Open(activity, GlobalConstants.Pages.MilkBank.MilkBankMainPage);
                Tap(() => milkBank.ViewFreezerInventoryCommand.Execute(null));
                AddRows(GlobalConstants.Pages.MilkBank.MilkBankViewSelectInventoryPage, AndroidHost.Settle(activity));
                var withdrawalPage = DemoApp.Open(activity, GlobalConstants.Pages.MilkBank.MilkBankWithdrawalPage);
                var withdrawal = (FenraVel.Common.PCL.ViewModels.MilkBank.MilkBankWithdrawalViewModel)withdrawalPage.BindingContext;
                Tap(() => withdrawal.PrepSingleItemForWithdraw(frozen));
                AddRows(GlobalConstants.Pages.MilkBank.MilkBankWithdrawalPage, withdrawalPage);
                ClearDialogs();
                Tap(() => withdrawal.PerformWithdrawalCommand.Execute(null));
                Answer(DialogButtonType.Positive);
                // Ann invites Bob and Cara; Cara's invite stays pending.
                DemoApp.OpenMenuItem(activity, GlobalConstants.Pages.Settings.Sharing.ManageSharingPage);
                var codes = new[] { "Bob", "Cara" }.Select(name =>
                {
                    Tap(() => App.Locator.ManageSharingViewModel.InviteMemberCommand.Execute(null));
                    return SignUpAndSharingTests.CopyInvite(activity, (InviteMemberViewModel)AndroidHost.Settle(activity).BindingContext, name);
                }).ToList();
                AndroidHost.Stop(activity);

                // Bob, on a home of his own that shares Ann's cloud, joins with his code; his Kid is Ann's Baby.
                AndroidHost.UseFreshHome();
                Directory.CreateSymbolicLink(Path.Combine(Environment.GetEnvironmentVariable("DALBETRO_HOME"), "cloud"), Path.Combine(annHome, "cloud"));
                AndroidHost.Stop(SignUp("bob.ray@example.com", "Kid", freshHome: false));
                activity = SignUpAndSharingTests.RestartAndOpen(GlobalConstants.Pages.Settings.Sharing.ManageSharingPage);
                Tap(() => App.Locator.ManageSharingViewModel.JoinFamilyCommand.Execute(null));
                var join = (JoinExistingFamilyViewModel)AndroidHost.Settle(activity).BindingContext;
                Tap(() => { join.InviteCode = codes[0]; join.JoinFamilyCommand.Execute(null); });
                var options = AndroidHost.Settle(activity);
                AddRows(GlobalConstants.Pages.Settings.Sharing.DupChildJoinOptionsPage, options);
                Tap(() => ((DupChildJoinOptionsViewModel)options.BindingContext).ButtonActionCommand.Execute(PromptButtonTypeEnum.SingleFirstYesSame));
                Tap(() => ((DupChildJoinOptionsViewModel)options.BindingContext).ButtonActionCommand.Execute(PromptButtonTypeEnum.SingleSecondInactivateChildProfile));
                Answer(DialogButtonType.Positive);
                AndroidHost.Settle(activity);
                // Bob's sharing page lists the family he joined; its Manage Family opens that family's settings.
                var sharing = DemoApp.OpenMenuItem(activity, GlobalConstants.Pages.Settings.Sharing.ManageSharingPage);
                AddRows(GlobalConstants.Pages.Settings.Sharing.ManageSharingPage, sharing);
                Tap(() => App.Locator.ManageSharingViewModel.ManageFamilyCommand.Execute(App.Locator.ManageSharingViewModel.MemberOfShares.Single().Share));
                AddRows(GlobalConstants.Pages.Settings.Sharing.ManageFamilyPage, AndroidHost.Settle(activity));
                AndroidHost.Stop(activity);

                // Ann's next start: every page of every key, with her entries, event, milk bank and shares.
                AndroidHost.NewProcess();
                Environment.SetEnvironmentVariable("DALBETRO_HOME", annHome);
                PlayStore.AddPurchase("pro");
                activity = AndroidHost.StartApp(freshHome: false);
                Assert.True(WaitFor(() => AndroidHost.Settle(activity) is MainPage), "MainPage did not open");
                foreach (var key in PageKeys(typeof(GlobalConstants.Pages)).Distinct())
                {
                    var page = key == GlobalConstants.Pages.ProFamilyAssignmentPage ? OpenFamilyAssignment(activity) : DemoApp.Open(activity, key);
                    // The event's details open from its row on the events page, a member's settings from the
                    // sharing page's row, as a tap on the row does.
                    if (page is DalbeTro.Pages.Event.ManageEventsPage events)
                    {
                        Tap(() => events.SelectedEvent = ((FenraVel.Common.PCL.ViewModels.Events.ManageEventsViewModel)events.BindingContext).EventsForDisplay.First());
                        AddRows(GlobalConstants.Pages.Events.EventDetailsPage, AndroidHost.Settle(activity));
                    }
                    if (page is DalbeTro.Pages.Settings.Sharing.ManageSharingPage)
                    {
                        Assert.True(WaitFor(() => App.Locator.ManageSharingViewModel.ActiveShares.Count == 1 && App.Locator.ManageSharingViewModel.PendingShareInvites.Count == 1),
                            "Bob's accepted share and Cara's pending invite are not listed apart");
                        Tap(() => App.Locator.ManageSharingViewModel.ManageShareCommand.Execute(App.Locator.ManageSharingViewModel.ActiveShares.Single()));
                        AddRows(GlobalConstants.Pages.Settings.Sharing.ManageMemberPage, AndroidHost.Settle(activity));
                    }
                    AddRows(key, page);
                }
            }
            finally
            {
                AndroidHost.Stop(activity);
            }
            Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));

            void AddRows(string key, Page page)
            {
                // A tabbed page builds a tab's content when the tab is first shown, as a tap on it does.
                if (page is MultiPage<Page> tabbed)
                    foreach (var tab in tabbed.Children.ToList())
                        Device.InvokeOnMainThreadAsync(() => tabbed.CurrentPage = tab).Wait();
                // The lists load in the background; a list that stays empty builds its row with no item.
                (List<string> Failures, int EmptyLists) rows = (null, 1);
                for (var i = 0; i < 5 && rows.EmptyLists > 0; i++)
                {
                    Thread.Sleep(i * 300);
                    Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(10));
                    rows = Device.InvokeOnMainThreadAsync(() => BuildRows(page)).Result;
                }
                failures.AddRange(rows.Failures.Select(f => key + ": " + f));
            }
        }


        /// <summary>A row of each list's template for each kind of item it holds, as the list makes its cells.</summary>
        private static (List<string>, int) BuildRows(Page page)
        {
            var failures = new List<string>();
            var emptyLists = 0;
            foreach (var list in AndroidHost.Descendants(page).ToList())
            {
                // A cItemsControl<T> makes a T for each item.
                var template = BindableLayout.GetItemTemplateSelector(list) ?? BindableLayout.GetItemTemplate(list)
                    ?? list.GetType().GetProperty("ItemTemplate")?.GetValue(list) as DataTemplate
                    ?? (list.GetType().IsGenericType && list.GetType().GetGenericTypeDefinition() == typeof(DalbeTro.Common.CustomControls.Base.cItemsControl<>) ? new DataTemplate(list.GetType().GetGenericArguments()[0]) : null);
                if (template == null)
                    continue;
                var items = (BindableLayout.GetItemsSource(list) ?? list.GetType().GetProperty("ItemsSource")?.GetValue(list) as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                var rows = items.Select(item => (template, item)).ToList();
                if (list is ListView listView && listView.IsGroupingEnabled)
                    rows = items.SelectMany(group => ((IEnumerable)group).Cast<object>().Select(item => (template, item))
                        .Prepend((listView.GroupHeaderTemplate, group))).Where(r => r.Item1 != null).ToList();
                if (rows.Count == 0)
                {
                    emptyLists++;
                    rows.Add((template, null));
                }
                foreach (var (rowTemplate, item) in rows.GroupBy(r => (r.Item1, r.item?.GetType())).Select(g => g.First()))
                {
                    try
                    {
                        var content = (rowTemplate is DataTemplateSelector selector ? item == null ? null : selector.SelectTemplate(item, list) : rowTemplate)?.CreateContent();
                        if (content is Element row)
                            row.Parent = list;
                        if (content is BindableObject bindable && item != null)
                            bindable.BindingContext = item;
                    }
                    catch (Exception ex)
                    {
                        failures.Add(list.GetType().Name + " " + list.StyleId + " row of " + item?.GetType().Name + ": " + ex.GetType().Name + ": " + ex.Message);
                    }
                }
            }
            return (failures, emptyLists);
        }
    }
}
