using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using DalbeTro.Android;
using DalbeTro.Tests.Android;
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

        [Fact]
        public void EveryListTemplateOfEveryPageBuildsARowForItsItems()
        {
            var activity = DemoApp.Start();
            var failures = new List<string>();
            global::Android.App.Dialog confirm = null;
            try
            {
                // Every item picked in the favourites picker the demo opens, and saved: the demo logs its
                // days of entries, an event and milk bank deposits; then an entry of each other kind.
                var favorites = App.Locator.SelectFavoriteMenuItemsViewModel;
                Device.InvokeOnMainThreadAsync(async () =>
                {
                    foreach (var item in favorites.SelectableMenuItems)
                        item.IsSelected = true;
                    favorites.RefreshSortingItems();
                    await favorites.Save();
                }).Wait();
                Assert.IsType<MainPage>(AndroidHost.Settle(activity));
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
                    Device.InvokeOnMainThreadAsync(() => ((System.Windows.Input.ICommand)vm.SaveNewActivityCommand).Execute(null)).Wait();
                    AndroidHost.Settle(activity);
                }
                // The freezer's inventory as the milk bank page's freezer tile opens it, then a withdrawal of
                // its item, as the withdrawal page makes one for an item picked on it.
                var milkBank = (DalbeTro.Pages.MilkBank.MilkBankMainPage)DemoApp.Open(activity, GlobalConstants.Pages.MilkBank.MilkBankMainPage);
                Device.BeginInvokeOnMainThread(() => milkBank.ViewFreezerInventoryCommand.Execute(null));
                var inventory = AndroidHost.Settle(activity);
                AddRows(GlobalConstants.Pages.MilkBank.MilkBankViewSelectInventoryPage, inventory);
                var frozen = ((FenraVel.Common.PCL.ViewModels.MilkBank.MilkBankViewSelectInventoryViewModel)inventory.BindingContext).InventoryItems.First().Item;
                var withdrawal = (FenraVel.Common.PCL.ViewModels.MilkBank.MilkBankWithdrawalViewModel)DemoApp.Open(activity, GlobalConstants.Pages.MilkBank.MilkBankWithdrawalPage).BindingContext;
                Device.BeginInvokeOnMainThread(() => { withdrawal.PrepSingleItemForWithdraw(frozen); withdrawal.PerformWithdrawalCommand.Execute(null); });
                Assert.True(SpinWait.SpinUntil(() => global::Android.Content.HostDevice.ShownDialogs.TryDequeue(out confirm), TimeSpan.FromSeconds(10)));
                Looper.MainLooper.Invoke(() => confirm.GetButton((int)global::Android.Content.DialogButtonType.Positive).PerformClick());
                AndroidHost.Settle(activity);

                foreach (var key in PageKeys(typeof(GlobalConstants.Pages)).Distinct())
                {
                    var page = key == GlobalConstants.Pages.ProFamilyAssignmentPage ? OpenFamilyAssignment(activity) : DemoApp.Open(activity, key);
                    // The event's details open from its row on the events page, as a tap on the row does.
                    if (page is DalbeTro.Pages.Event.ManageEventsPage events)
                    {
                        Device.BeginInvokeOnMainThread(() => events.SelectedEvent = ((FenraVel.Common.PCL.ViewModels.Events.ManageEventsViewModel)events.BindingContext).EventsForDisplay.First());
                        AddRows(GlobalConstants.Pages.Events.EventDetailsPage, AndroidHost.Settle(activity));
                    }
                    AddRows(key, page);
                }
            }
            finally
            {
                DemoApp.Stop(activity);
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
                var template = BindableLayout.GetItemTemplateSelector(list) ?? BindableLayout.GetItemTemplate(list)
                    ?? list.GetType().GetProperty("ItemTemplate")?.GetValue(list) as DataTemplate;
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
