using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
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

namespace DalbeTro.Tests.Pages
{
    /// <summary>
    /// The pages jobs open: every page key opens its page, and an entry logged on an activity page
    /// is saved and listed in the page's history. The app is started as Android starts it and set
    /// up through its own demo flow (Try Demo on the welcome page), which gives it a family and child.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class NewPagesTests
    {
        private static INavigationService Navigation => ViewModelLocator.ContainerLocator.Container.Resolve<INavigationService>();

        /// <summary>Every key of GlobalConstants.Pages, from its nested classes.</summary>
        private static IEnumerable<string> PageKeys(Type type) =>
            type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(null))
                .Concat(type.GetNestedTypes().SelectMany(PageKeys));

        /// <summary>Starts the app and taps Try Demo: the demo is set up and the favourites picker opens.</summary>
        private static MainActivity StartDemo()
        {
            var activity = AndroidHost.StartApp();
            AndroidHost.Settle(activity);

            App.Locator.StartViewModel.ConfigureDemoCommand.Execute(null);

            var favourites = AndroidHost.Settle(activity);
            Assert.Equal("DalbeTro.Pages.Settings.EditFavoritesPage", favourites.GetType().FullName);
            Assert.Same(App.Locator.SelectFavoriteMenuItemsViewModel, favourites.BindingContext);
            Assert.NotNull(GlobalSettings.AppSettings.SelectedChild);
            return activity;
        }

        private static Page Open(MainActivity activity, string key)
        {
            Assert.True(Navigation.NavigateToAsync(key).Wait(TimeSpan.FromSeconds(30)), key + " did not open");
            return AndroidHost.Settle(activity);
        }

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

        [Fact]
        public void EveryPageKeyOpensItsPageWithItsViewModel()
        {
            var activity = StartDemo();

            foreach (var key in PageKeys(typeof(GlobalConstants.Pages)).Distinct())
            {
                var page = Open(activity, key);

                Assert.Equal(PagesUnderAnotherName.TryGetValue(key, out var name) ? name : key, page.GetType().Name);
                // The start page's panel holds its view model; every other page binds its own.
                if (page.GetType().Name != "StartPage")
                {
                    Assert.True(page.BindingContext != null, key + " opened with no view model");
                }
            }

            AndroidHost.Stop(activity);
        }

        /// <summary>What each activity needs before it saves (its required fields).</summary>
        private static readonly Dictionary<string, Action<dynamic>> ActivityKeys = new Dictionary<string, Action<dynamic>>
        {
            { GlobalConstants.Pages.DailyActivity.BreastFeedingPage, a => a.LeftBreastSessionLengthInSeconds = 300 },
            { GlobalConstants.Pages.DailyActivity.BottleFeedingPage, a => { if (a.ContentItems.Count == 0) a.ContentItems.Add(new BottleFeedingContent()); a.ContentItems[0].Amount = 4m; a.Amount = 4m; } },
            { GlobalConstants.Pages.DailyActivity.DiaperChangePage, a => a.Type = DiaperChangeTypeEnum.Wet },
            { GlobalConstants.Pages.DailyActivity.PumpingPage, a => a.LeftAmount = 2m },
            { GlobalConstants.Pages.DailyActivity.SolidFoodFeedingPage, a => a.TypesOfFood.Add("Carrot") },
            { GlobalConstants.Pages.DailyActivity.SleepingPage, a => { a.SessionLengthInSeconds = 1800; a.EndedAt = a.OccurredDate.AddMinutes(30); } },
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
        public async Task LoggingAnEntryOnEachActivityPageSavesItAndShowsItInHistory()
        {
            var activity = StartDemo();

            foreach (var entry in ActivityKeys)
            {
                var page = Open(activity, entry.Key);
                var vm = (IActivityViewModel)page.BindingContext;
                dynamic dynamicVm = vm;
                var countBefore = await vm.GetActivityCount();

                dynamic newActivity = dynamicVm.AddNewActivity;
                entry.Value(newActivity);
                newActivity.Comment = "Logged from " + entry.Key;

                // As a tap on the add tab's save button runs it.
                await Device.InvokeOnMainThreadAsync(() => ((System.Windows.Input.ICommand)dynamicVm.SaveNewActivityCommand).Execute(null));

                var saved = await WaitFor(async () => await vm.GetActivityCount() == countBefore + 1);
                Assert.True(saved, entry.Key + ": the entry was not saved to its store");

                var listed = await WaitFor(() => Task.FromResult(((IEnumerable<dynamic>)dynamicVm.History).Any(h => (string)h.Activity.Comment == "Logged from " + entry.Key)));
                Assert.True(listed, entry.Key + ": the entry is not in the page's history");
            }

            AndroidHost.Stop(activity);
        }

        private static async Task<bool> WaitFor(Func<Task<bool>> condition)
        {
            for (var i = 0; i < 100; i++)
            {
                Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(5));
                if (await condition())
                    return true;
                await Task.Delay(100);
            }
            return false;
        }
    }
}
