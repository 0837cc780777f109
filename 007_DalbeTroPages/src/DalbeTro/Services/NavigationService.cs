using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using Xamarin.Forms;

using Pages = FenraVel.Common.Services.GlobalConstants.Pages;

namespace DalbeTro.Services
{
    /// <summary>
    /// Opens the page registered for a GlobalConstants.Pages key on App.NavigationPage. The start
    /// pages (welcome, sign-in as root, the main page) replace the whole stack; every other page is
    /// pushed on top. A page is found by its class name in this assembly and built with its
    /// parameterless constructor.
    /// </summary>
    public class NavigationService : INavigationService
    {
        private static readonly Dictionary<string, string> PageTypeNames = new Dictionary<string, string>
        {
            { Pages.MainPage, "DalbeTro.MainPage" },
            { Pages.ProductUpgradeOptionsPage, "DalbeTro.Pages.Settings.AppStore.ProductUpgradeOptionsPage" },
            { Pages.ProFamilyAssignmentPage, "DalbeTro.Pages.Settings.AppStore.ProFamilyAssignmentPage" },
            { Pages.SelectFavoriteMenuItemsPage, "DalbeTro.Pages.Settings.EditFavoritesPage" },

            { Pages.Settings.StartUp.WelcomePage, "DalbeTro.Pages.Settings.StartUp.WelcomePage" },
            { Pages.Settings.StartUp.SelectSignInMethodPage, "DalbeTro.Pages.Settings.StartUp.SelectSignInMethodPage" },
            { Pages.Settings.StartUp.SelectSignInMethodPageAsRoot, "DalbeTro.Pages.Settings.StartUp.SelectSignInMethodPage" },
            { Pages.Settings.StartUp.RegisterPage, "DalbeTro.Pages.Settings.StartUp.RegisterAccountPage" },
            { Pages.Settings.StartUp.CreateFamilyPage, "DalbeTro.Pages.Settings.StartUp.CreateFamilyPage" },
            { Pages.Settings.StartUp.CreateChildPage, "DalbeTro.Pages.Settings.StartUp.CreateChildPage" },
            { Pages.Settings.StartUp.SelectFirstActivityPage, "DalbeTro.Pages.Settings.StartUp.SelectFirstActivityPage" },
            { Pages.Settings.StartUp.StartPage, "DalbeTro.Pages.Settings.StartUp.StartPage" },
            { Pages.Settings.StartUp.ConfigureDemoPage, "DalbeTro.Pages.Settings.StartUp.ConfigureDemoPage" },
            { Pages.Settings.StartUp.CreateOrJoinFamilyPage, "DalbeTro.Pages.Settings.StartUp.CreateOrJoinFamilyPage" },

            { Pages.Settings.Main.MainSettingsPage, "DalbeTro.Pages.Settings.Main.MainSettingsPage" },
            { Pages.Settings.Main.BackgroundSettingsPage, "DalbeTro.Pages.Settings.Main.BackgroundSettingsPage" },
            { Pages.Settings.Main.ConfigureBackgroundSettingsPage, "DalbeTro.Pages.Settings.Main.ConfigureBackgroundSettingsPage" },
            { Pages.Settings.Main.DeleteProfilePage, "DalbeTro.Pages.Settings.Main.Parts.DeleteProfilePage" },
            { Pages.Settings.Main.DeleteProfileAndDataCompletePage, "DalbeTro.Pages.Settings.Main.Parts.DeleteProfileAndDataCompletePage" },

            { Pages.Settings.Help.HelpMainPage, "DalbeTro.Pages.Settings.Help.HelpMainPage" },
            { Pages.Settings.Help.HelpFaqPage, "DalbeTro.Pages.Settings.Help.HelpFaqPage" },
            { Pages.Settings.Help.HelpVideosPage, "DalbeTro.Pages.Settings.Help.HelpVideosPage" },

            { Pages.Settings.Sharing.JoinExistingFamilyPage, "DalbeTro.Pages.Settings.Sharing.JoinExistingFamilyPage" },
            { Pages.Settings.Sharing.DupChildJoinOptionsPage, "DalbeTro.Pages.Settings.Sharing.DupChildJoinOptionsPage" },
            { Pages.Settings.Sharing.ManageSharingPage, "DalbeTro.Pages.Settings.Sharing.ManageSharingPage" },
            { Pages.Settings.Sharing.InviteMemberPage, "DalbeTro.Pages.Settings.Sharing.InviteMemberPage" },
            { Pages.Settings.Sharing.ManageMemberPage, "DalbeTro.Pages.Settings.Sharing.ManageMemberPage" },
            { Pages.Settings.Sharing.ManageFamilyPage, "DalbeTro.Pages.Settings.Sharing.ManageFamilyPage" },

            { Pages.Settings.Marketing.LiveEventsPage, "DalbeTro.Pages.Settings.Marketing.LiveEventsPage" },
            { Pages.Settings.Marketing.MarketingMessagesPage, "DalbeTro.Pages.Settings.Marketing.MarketingMessagesPage" },
            { Pages.Settings.Reporting.EditReferenceDataReportingGroupPage, "DalbeTro.Pages.Settings.Reporting.EditReferenceDataReportingGroupPage" },
            { Pages.Settings.Migration.MigrateUnassignedPumpingToFamilyPage, "DalbeTro.Pages.Settings.Migration.MigrateUnassignedPumpingToFamilyPage" },
            { Pages.Settings.Tools.ToolsMainPage, "DalbeTro.Pages.Settings.Tools.ToolsMainPage" },
            
            { Pages.Health.HealthMainPage, "DalbeTro.Pages.Health.HealthMainPage" },
            { Pages.Health.AllergyPage, "DalbeTro.Pages.Health.AllergyPage" },
            { Pages.Health.DoctorVisitPage, "DalbeTro.Pages.Health.DoctorVisitPage" },
            { Pages.Health.IllnessPage, "DalbeTro.Pages.Health.IllnessPage" },
            { Pages.Health.MedicineCabinetPage, "DalbeTro.Pages.Health.MedicineCabinetPage" },
            { Pages.Health.GrowthPercentilePage, "DalbeTro.Pages.Reporting.Health.GrowthPage" },
            { Pages.Health.ManualVaccinePage, "DalbeTro.Pages.Health.ManualVaccinePage" },
            { Pages.Health.ManualVitalStatPage, "DalbeTro.Pages.Health.ManualVitalStatPage" },
            { Pages.Health.MilestonePage, "DalbeTro.Pages.Health.MilestonePage" },
            { Pages.Health.SupplementPage, "DalbeTro.Pages.Health.SupplementPage" },

            { Pages.DailyActivity.DailyActivityMainPage, "DalbeTro.Pages.DailyActivities.DailyActivityMainPage" },
            { Pages.DailyActivity.BreastFeedingPage, "DalbeTro.Pages.DailyActivities.BreastFeedingPage" },
            { Pages.DailyActivity.BottleFeedingPage, "DalbeTro.Pages.DailyActivities.AddBottleFeedingPage" },
            { Pages.DailyActivity.DiaperChangePage, "DalbeTro.Pages.DailyActivities.DiaperChangePage" },
            { Pages.DailyActivity.PumpingPage, "DalbeTro.Pages.DailyActivities.PumpingPage" },
            { Pages.DailyActivity.SolidFoodFeedingPage, "DalbeTro.Pages.DailyActivities.AddSolidFoodFeedingPage" },
            { Pages.DailyActivity.SleepingPage, "DalbeTro.Pages.DailyActivities.SleepingPage" },
            { Pages.DailyActivity.TummyTimePage, "DalbeTro.Pages.DailyActivities.TummyTimePage" },
            { Pages.DailyActivity.CryingPage, "DalbeTro.Pages.DailyActivities.CryingPage" },
            { Pages.DailyActivity.AllFeedingsHistoryPage, "DalbeTro.Pages.DailyActivities.AllFeedingsHistoryPage" },

            { Pages.BabyCare.BabyCareMainPage, "DalbeTro.Pages.BabyCare.BabyCareMainPage" },
            { Pages.BabyCare.BathTimePage, "DalbeTro.Pages.BabyCare.BathTimePage" },
            { Pages.BabyCare.MassagePage, "DalbeTro.Pages.BabyCare.MassagePage" },
            { Pages.BabyCare.NailClippingPage, "DalbeTro.Pages.BabyCare.NailClippingPage" },
            { Pages.BabyCare.PlaytimePage, "DalbeTro.Pages.BabyCare.PlaytimePage" },
            { Pages.BabyCare.OralCarePage, "DalbeTro.Pages.BabyCare.OralCarePage" },
            { Pages.BabyCare.OutdoorPage, "DalbeTro.Pages.BabyCare.OutdoorPage" },
            { Pages.BabyCare.ReadingPage, "DalbeTro.Pages.BabyCare.ReadingPage" },

            { Pages.Reporting.ReportingMainPage, "DalbeTro.Pages.Reporting.ReportingMainPage" },
            { Pages.Reporting.ActivitySummaryPage, "DalbeTro.Pages.Reporting.DailyActivity.ActivitySummaryPage" },
            { Pages.Reporting.ActivityDetailPage, "DalbeTro.Pages.Reporting.DailyActivity.ActivityDetailPage" },
            { Pages.Reporting.GrowthPage, "DalbeTro.Pages.Reporting.Health.GrowthPage" },
            { Pages.Reporting.VaccinesPage, "DalbeTro.Pages.Reporting.Health.VaccinesPage" },
            { Pages.Reporting.ExportActivityDataPage, "DalbeTro.Pages.Reporting.Export.ExportActivityDataPage" },
            { Pages.Reporting.PediatricianReportPage, "DalbeTro.Pages.Reporting.PediatricianReport.PediatricianReportPage" },
            { Pages.Reporting.MilestoneReportPage, "DalbeTro.Pages.Reporting.Health.MilestoneReportPage" },
            { Pages.Reporting.ActivityStatsPage, "DalbeTro.Pages.Reporting.ActivityStatsPage" },

            { Pages.Events.ManageEventsPage, "DalbeTro.Pages.Event.ManageEventsPage" },
            { Pages.Events.AddEditEventPage, "DalbeTro.Pages.Event.AddEditEventPage" },
            { Pages.Events.EventDetailsPage, "DalbeTro.Pages.Event.EventDetailsPage" },
            { Pages.Events.EditReminderPage, "DalbeTro.Pages.Event.EditReminderPage" },

            { Pages.MilkBank.MilkBankMainPage, "DalbeTro.Pages.MilkBank.MilkBankMainPage" },
            { Pages.MilkBank.MilkBankSettingsPage, "DalbeTro.Pages.Settings.MilkBank.MilkBankMainSettingsPage" },
            { Pages.MilkBank.MilkBankGoalPage, "DalbeTro.Pages.MilkBank.MilkBankGoalPage" },
            { Pages.MilkBank.MilkBankDepositPage, "DalbeTro.Pages.MilkBank.MilkBankDepositPage" },
            { Pages.MilkBank.MilkBankTransferPage, "DalbeTro.Pages.MilkBank.MilkBankTransferPage" },
            { Pages.MilkBank.MilkBankTransferHistoryPage, "DalbeTro.Pages.MilkBank.MilkBankTransferHistoryPage" },
            { Pages.MilkBank.MilkBankWithdrawalPage, "DalbeTro.Pages.MilkBank.MilkBankWithdrawalPage" },
            { Pages.MilkBank.MilkBankWithdrawalHistoryPage, "DalbeTro.Pages.MilkBank.MilkBankWithdrawalHistoryPage" },
            { Pages.MilkBank.MilkBankViewSelectInventoryPage, "DalbeTro.Pages.MilkBank.MilkBankViewSelectInventoryPage" },
            { Pages.MilkBank.MilkBankTransferNewInventoryDetailsPage, "DalbeTro.Pages.MilkBank.MilkBankTransferNewInventoryDetailsPage" },
        };

        /// <summary>
        /// Pages that start a flow of their own: nothing before them can be gone back to.
        /// </summary>
        private static readonly HashSet<string> RootPageKeys = new HashSet<string>
        {
            Pages.MainPage,
            Pages.Settings.StartUp.StartPage,
            Pages.Settings.StartUp.WelcomePage,
            Pages.Settings.StartUp.SelectSignInMethodPageAsRoot,
        };

        /// <summary>
        /// The page classes the keys name, for those that are part of this build.
        /// </summary>
        public static IDictionary<string, Type> GetPageTypes()
        {
            var assembly = typeof(NavigationService).GetTypeInfo().Assembly;

            return PageTypeNames.Select(p => new { p.Key, Type = assembly.GetType(p.Value) })
                                .Where(p => p.Type != null)
                                .ToDictionary(p => p.Key, p => p.Type);
        }

        public Task NavigateToAsync(string pageName)
        {
            if (!PageTypeNames.TryGetValue(pageName, out var typeName))
            {
                throw new ArgumentException("No page is registered for " + pageName, nameof(pageName));
            }

            var pageType = typeof(NavigationService).GetTypeInfo().Assembly.GetType(typeName);

            if (pageType == null)
            {
                throw new InvalidOperationException("The page for " + pageName + " (" + typeName + ") is not in this build.");
            }

            return Device.InvokeOnMainThreadAsync(async () =>
            {
                var page = (Page)Activator.CreateInstance(pageType);
                var navigationPage = App.NavigationPage;

                GlobalServices.Analytics?.TrackPageNavigation(pageName);

                if (RootPageKeys.Contains(pageName))
                {
                    await SetRootPageAsync(navigationPage, page);
                }
                else
                {
                    await navigationPage.PushAsync(page);
                }
            });
        }

        public Task GoBack()
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                var navigation = App.NavigationPage.Navigation;

                if (navigation.ModalStack.Count > 0)
                {
                    await navigation.PopModalAsync();
                }
                else if (navigation.NavigationStack.Count > 1)
                {
                    await navigation.PopAsync();
                }
            });
        }

        /// <summary>
        /// Asks the page on top to scroll its content back to the start, when it can.
        /// </summary>
        public void ScrollToTop()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var page = App.NavigationPage?.CurrentPage;

                if (page is TabbedPage tabbedPage)
                {
                    page = tabbedPage.CurrentPage;
                }

                if (page is ContentPage contentPage && contentPage.Content is ScrollView scrollView)
                {
                    scrollView.ScrollToAsync(0, 0, true);
                }
            });
        }

        public Task PopToRootPage(bool animate = true)
        {
            return Device.InvokeOnMainThreadAsync(() => App.NavigationPage.PopToRootAsync(animate));
        }

        private static async Task SetRootPageAsync(NavigationPage navigationPage, Page page)
        {
            await navigationPage.PushAsync(page, false);

            foreach (var previousPage in navigationPage.Navigation.NavigationStack.Where(p => p != page).ToList())
            {
                navigationPage.Navigation.RemovePage(previousPage);
            }
        }
    }
}
