using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DalbeTro.Android;
using DalbeTro.Tests.Android;
using FenraVel.Common.Services;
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
    /// The app as Android starts it, set up through its own demo flow (Try Demo on the welcome page),
    /// which gives it a family and a child to log for.
    /// </summary>
    internal static class DemoApp
    {
        public static INavigationService Navigation => ViewModelLocator.ContainerLocator.Container.Resolve<INavigationService>();

        public static MainActivity Start()
        {
            var activity = AndroidHost.StartApp();
            AndroidHost.Settle(activity);

            // As a tap on Try Demo runs it.
            Device.BeginInvokeOnMainThread(() => App.Locator.StartViewModel.ConfigureDemoCommand.Execute(null));
            // The demo's family and child are made in the background: the page may hold still a while before.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            do AndroidHost.Settle(activity);
            while (GlobalSettings.AppSettings.SelectedChild == null && watch.Elapsed < TimeSpan.FromMinutes(1));

            Assert.True(GlobalSettings.IsDemoVersion);
            Assert.NotNull(GlobalSettings.AppSettings.SelectedChild);
            return activity;
        }

        /// <summary>
        /// Leaves the demo as the app does (UnConfigureDemo), then stops the app. The demo flags are
        /// process-wide, and the next start in this process must find the app signed out.
        /// </summary>
        public static void Stop(MainActivity activity)
        {
            Device.InvokeOnMainThreadAsync(() => App.Locator.ConfigureDemoViewModel.UnConfigureDemo()).Wait();
            AndroidHost.Stop(activity);
        }

        /// <summary>
        /// Opens a page through the menu item that names it, as a tap on the item does (the item's
        /// action gives the page a fresh view model).
        /// </summary>
        public static Page OpenMenuItem(MainActivity activity, string key)
        {
            var menuItem = App.Locator.GetAllAvailableMenuItems().Single(m => m.GoToPage == key);
            Device.BeginInvokeOnMainThread(() => App.Locator.ExecuteMenuItem.Execute(menuItem));
            return AndroidHost.Settle(activity);
        }

        public static Page Open(MainActivity activity, string key)
        {
            Assert.True(Navigation.NavigateToAsync(key).Wait(TimeSpan.FromSeconds(30)), key + " did not open");
            return AndroidHost.Settle(activity);
        }

    }

    /// <summary>
    /// An entry logged on each activity page is saved to its store and listed in the page's history.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class ActivityPagesTests
    {
        /// <summary>What each activity needs before it saves (its required fields).</summary>
        internal static readonly Dictionary<string, Action<dynamic>> ActivityKeys = new Dictionary<string, Action<dynamic>>
        {
            { GlobalConstants.Pages.DailyActivity.BreastFeedingPage, a => a.LeftBreastSessionLengthInSeconds = 300 },
            { GlobalConstants.Pages.DailyActivity.BottleFeedingPage, a => { if (a.ContentItems.Count == 0) a.ContentItems.Add(new BottleFeedingContent()); foreach (var c in a.ContentItems) { c.Amount = 4m; c.Contents = "Formula"; } } },
            { GlobalConstants.Pages.DailyActivity.DiaperChangePage, a => a.Type = DiaperChangeTypeEnum.Wet },
            { GlobalConstants.Pages.DailyActivity.PumpingPage, a => a.LeftAmount = 2m },
            { GlobalConstants.Pages.DailyActivity.SolidFoodFeedingPage, a => a.TypesOfFood.Add("Carrot") },
            { GlobalConstants.Pages.DailyActivity.SleepingPage, a => a.EndedAt = a.OccurredDate.AddMinutes(30) },
            { GlobalConstants.Pages.DailyActivity.TummyTimePage, a => a.PushedUpOnForearm = true },
            { GlobalConstants.Pages.DailyActivity.CryingPage, a => a.PotentialReasons.Add("Hungry") },
            { GlobalConstants.Pages.BabyCare.PlaytimePage, a => a.PlaytimeTypes.Add("Blocks") },
            { GlobalConstants.Pages.BabyCare.OralCarePage, a => a.UsedToothbrush = true },
            { GlobalConstants.Pages.BabyCare.OutdoorPage, a => a.WasAsleep = true },
            { GlobalConstants.Pages.BabyCare.ReadingPage, a => a.BookTitles.Add("Goodnight Moon") },
            { GlobalConstants.Pages.Health.AllergyPage, a => a.AllergyTo = "Peanuts" },
            { GlobalConstants.Pages.Health.DoctorVisitPage, a => a.Diagnosis = "Cold" },
            { GlobalConstants.Pages.Health.IllnessPage, a => a.Conditions.Add("Fever") },
            { GlobalConstants.Pages.Health.MedicineCabinetPage, a => a.Medication = "Paracetamol" },
            { GlobalConstants.Pages.Health.ManualVaccinePage, a => a.Vaccines.Add("DTaP") },
            { GlobalConstants.Pages.Health.ManualVitalStatPage, a => a.VitalStat.Weight = 5.2m },
            { GlobalConstants.Pages.Health.MilestonePage, a => a.Description = "Rolled over" },
            { GlobalConstants.Pages.Health.SupplementPage, a => a.SupplementUsages.Add(new SupplementUsage { SupplementName = "Vitamin D", DosageAmount = 1m }) },
        };

        [Fact]
        public void LoggingAnEntryOnEachActivityPageSavesItAndShowsItInHistoryAndTheJournal()
        {
            var activity = DemoApp.Start();
            try
            {
                foreach (var entry in ActivityKeys)
                {
                    var page = DemoApp.OpenMenuItem(activity, entry.Key);
                    var vm = (IActivityViewModel)page.BindingContext;
                    dynamic dynamicVm = vm;
                    var countBefore = Count(vm);

                    dynamic newActivity = dynamicVm.AddNewActivity;
                    entry.Value(newActivity);
                    newActivity.Comment = "Logged from " + entry.Key;

                    // As a tap on the add tab's save button runs it.
                    Device.InvokeOnMainThreadAsync(() => ((System.Windows.Input.ICommand)dynamicVm.SaveNewActivityCommand).Execute(null)).Wait();

                    var saved = WaitFor(() => Count(vm) == countBefore + 1);
                    Assert.True(saved, entry.Key + ": the entry was not saved to its store");

                    var listed = WaitFor(() => ((IEnumerable<dynamic>)dynamicVm.History).Any(h => (string)h.Activity.Comment == "Logged from " + entry.Key));
                    Assert.True(listed, entry.Key + ": the entry is not in the page's history");
                }

                // Back on the main page (saving returns there), the daily journal lists the entries,
                // each on the card of its kind, as the journal's list makes its cells.
                Assert.IsType<MainPage>(AndroidHost.Settle(activity));
                var journal = App.Locator.DailyJournalViewModel;
                Assert.True(WaitFor(() => !journal.IsBusy && journal.JournalDayGroupItems.SelectMany(d => d).Count() >= 14), "the journal did not load the entries");
                Device.InvokeOnMainThreadAsync(() =>
                {
                    var list = new DalbeTro.Pages.MainPage.DailyJournalPanel().Children.OfType<ListView>().Single();
                    foreach (var item in journal.JournalDayGroupItems.SelectMany(d => d))
                        Assert.IsAssignableFrom<Cell>(((DataTemplateSelector)list.ItemTemplate).SelectTemplate(item, list).CreateContent());
                }).Wait();
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        [Fact]
        public void AJournalCardOpensItsEntryWhereItIsEditedAndDeleted()
        {
            var activity = SignUp();
            try
            {
                // The new profile picks its favourites; its first entry, a bottle, ends the onboarding.
                Tap(() => App.Locator.SelectFavoriteMenuItemsViewModel.SaveCommand.Execute(null));
                AndroidHost.Settle(activity);
                dynamic vm = DemoApp.OpenMenuItem(activity, GlobalConstants.Pages.DailyActivity.BottleFeedingPage).BindingContext;
                ((ICollection<BottleFeedingContent>)vm.AddNewActivity.ContentItems).Clear();
                vm.AddNewActivity.ContentItems.Add(new BottleFeedingContent { Amount = 100m, Contents = "Formula", IsMetric = true });
                vm.AddNewActivity.Comment = "latest bottle";
                Run((System.Windows.Input.ICommand)vm.SaveNewActivityCommand);

                // The bottle's card opens that bottle; its amount, changed and saved there, shows on its card.
                var edit = TapCard(activity, "100 - Formula");
                var amount = Descendants(edit).OfType<Entry>().Single(e => e.StyleId == "LiquidAmountInputBox");
                Assert.Equal(100m, decimal.Parse(amount.Text));
                Assert.Contains(Descendants(edit).OfType<Editor>(), e => e.Text == "latest bottle");
                Tap(() => amount.Text = "120");
                Tap(() => Descendants(edit).OfType<Button>().Single(b => b.StyleId == "SaveButton").SendClicked());

                // Delete from there removes it from the journal.
                edit = TapCard(activity, "120 - Formula");
                ClearDialogs();
                Tap(() => ((IMenuItemController)edit.ToolbarItems.Concat(((TabbedPage)edit).CurrentPage.ToolbarItems).Single()).Activate());
                Answer(global::Android.Content.DialogButtonType.Positive);
                Assert.True(WaitFor(() => AndroidHost.Settle(activity) is MainPage && !App.Locator.DailyJournalViewModel.IsBusy
                    && !App.Locator.DailyJournalViewModel.JournalDayGroupItems.SelectMany(d => d).Any()), "the deleted bottle is still in the journal");
            }
            finally
            {
                AndroidHost.Stop(activity);
            }
        }

        /// <summary>Taps the journal card that shows the text, as a touch on its card does; returns the page it opens.</summary>
        private static Page TapCard(MainActivity activity, string text)
        {
            View card = null;
            Assert.True(WaitFor(() =>
            {
                var list = AndroidHost.Settle(activity) is MainPage main ? Descendants(main).OfType<DalbeTro.Pages.MainPage.DailyJournalPanel>().Single().Children.OfType<ListView>().Single() : null;
                card = list == null ? null : Device.InvokeOnMainThreadAsync(() => Enumerable.Range(0, list.TemplatedItems.Count).SelectMany(g => ((ITemplatedItemsList<Cell>)list.TemplatedItems).GetGroup(g).Cast<ViewCell>())
                    .Select(c => c.View).FirstOrDefault(v => Descendants(v).OfType<Label>().Any(l => l.Text == text))).Result;
                return card != null;
            }), text + " is not in the journal");
            Tap(() => ((TapGestureRecognizer)Descendants(card).OfType<Syncfusion.XForms.EffectsView.SfEffectsView>().Single().GestureRecognizers.Single()).SendTapped(card));
            return AndroidHost.Settle(activity);
        }
    }
}
