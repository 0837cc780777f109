/*
 * Maps page keys to full type names, finds the type by reflection in this assembly, and then, on
 * the main thread, creates the page, logs the navigation, and either pushes it onto
 * App.NavigationPage or makes it the only page on the stack. Root pages are pushed without
 * animation, and every older page is removed afterwards, so Back cannot return past them. GoBack
 * closes a modal page first, then pops, and never pops the last page. All stack work goes through
 * Device main-thread calls because Xamarin.Forms navigation must run on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using Xamarin.Forms;

using PageKeys = FenraVel.Common.Services.GlobalConstants.Pages;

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
        /// <summary>
        /// Keys map to type names held as strings, not types, so a page missing from a build fails
        /// only when it is navigated to. Several keys share a type. SelectSignInMethodPage and its
        /// AsRoot twin build the same page and differ only in whether they are in RootPageKeys.
        /// Health.GrowthPercentilePage and Reporting.GrowthPage both build GrowthPage. A new page
        /// needs an entry here and a public parameterless constructor. A duplicate key would throw
        /// from the collection initializer during static initialization, which makes the whole
        /// class unusable.
        /// </summary>
        private static readonly Dictionary<string, string> PageTypeNames = new Dictionary<string, string>
        {
            { PageKeys.MainPage, "DalbeTro.MainPage" },
            { PageKeys.SelectFavoriteMenuItemsPage, "DalbeTro.Pages.Settings.EditFavoritesPage" },
            { PageKeys.ProductUpgradeOptionsPage, "DalbeTro.Pages.Settings.AppStore.ProductUpgradeOptionsPage" },
            { PageKeys.ProFamilyAssignmentPage, "DalbeTro.Pages.Settings.AppStore.ProFamilyAssignmentPage" },

            { PageKeys.Settings.StartUp.WelcomePage, "DalbeTro.Pages.Settings.StartUp.WelcomePage" },
            { PageKeys.Settings.StartUp.SelectSignInMethodPage, "DalbeTro.Pages.Settings.StartUp.SelectSignInMethodPage" },
            { PageKeys.Settings.StartUp.SelectSignInMethodPageAsRoot, "DalbeTro.Pages.Settings.StartUp.SelectSignInMethodPage" },
            { PageKeys.Settings.StartUp.RegisterPage, "DalbeTro.Pages.Settings.StartUp.RegisterAccountPage" },
            { PageKeys.Settings.StartUp.CreateFamilyPage, "DalbeTro.Pages.Settings.StartUp.CreateFamilyPage" },
            { PageKeys.Settings.StartUp.CreateChildPage, "DalbeTro.Pages.Settings.StartUp.CreateChildPage" },
            { PageKeys.Settings.StartUp.SelectFirstActivityPage, "DalbeTro.Pages.Settings.StartUp.SelectFirstActivityPage" },
            { PageKeys.Settings.StartUp.StartPage, "DalbeTro.Pages.Settings.StartUp.StartPage" },
            { PageKeys.Settings.StartUp.ConfigureDemoPage, "DalbeTro.Pages.Settings.StartUp.ConfigureDemoPage" },
            { PageKeys.Settings.StartUp.CreateOrJoinFamilyPage, "DalbeTro.Pages.Settings.StartUp.CreateOrJoinFamilyPage" },

            { PageKeys.Settings.Main.MainSettingsPage, "DalbeTro.Pages.Settings.Main.MainSettingsPage" },
            { PageKeys.Settings.Main.BackgroundSettingsPage, "DalbeTro.Pages.Settings.Main.BackgroundSettingsPage" },
            { PageKeys.Settings.Main.ConfigureBackgroundSettingsPage, "DalbeTro.Pages.Settings.Main.ConfigureBackgroundSettingsPage" },
            { PageKeys.Settings.Main.DeleteProfilePage, "DalbeTro.Pages.Settings.Main.Parts.DeleteProfilePage" },
            { PageKeys.Settings.Main.DeleteProfileAndDataCompletePage, "DalbeTro.Pages.Settings.Main.Parts.DeleteProfileAndDataCompletePage" },

            { PageKeys.Settings.Help.HelpMainPage, "DalbeTro.Pages.Settings.Help.HelpMainPage" },
            { PageKeys.Settings.Help.HelpFaqPage, "DalbeTro.Pages.Settings.Help.HelpFaqPage" },
            { PageKeys.Settings.Help.HelpVideosPage, "DalbeTro.Pages.Settings.Help.HelpVideosPage" },

            { PageKeys.Settings.Sharing.JoinExistingFamilyPage, "DalbeTro.Pages.Settings.Sharing.JoinExistingFamilyPage" },
            { PageKeys.Settings.Sharing.DupChildJoinOptionsPage, "DalbeTro.Pages.Settings.Sharing.DupChildJoinOptionsPage" },
            { PageKeys.Settings.Sharing.ManageSharingPage, "DalbeTro.Pages.Settings.Sharing.ManageSharingPage" },
            { PageKeys.Settings.Sharing.InviteMemberPage, "DalbeTro.Pages.Settings.Sharing.InviteMemberPage" },
            { PageKeys.Settings.Sharing.ManageMemberPage, "DalbeTro.Pages.Settings.Sharing.ManageMemberPage" },
            { PageKeys.Settings.Sharing.ManageFamilyPage, "DalbeTro.Pages.Settings.Sharing.ManageFamilyPage" },

            { PageKeys.Settings.Marketing.LiveEventsPage, "DalbeTro.Pages.Settings.Marketing.LiveEventsPage" },
            { PageKeys.Settings.Marketing.MarketingMessagesPage, "DalbeTro.Pages.Settings.Marketing.MarketingMessagesPage" },
            { PageKeys.Settings.Reporting.EditReferenceDataReportingGroupPage, "DalbeTro.Pages.Settings.Reporting.EditReferenceDataReportingGroupPage" },
            { PageKeys.Settings.Migration.MigrateUnassignedPumpingToFamilyPage, "DalbeTro.Pages.Settings.Migration.MigrateUnassignedPumpingToFamilyPage" },
            { PageKeys.Settings.Tools.ToolsMainPage, "DalbeTro.Pages.Settings.Tools.ToolsMainPage" },

            { PageKeys.Health.HealthMainPage, "DalbeTro.Pages.Health.HealthMainPage" },
            { PageKeys.Health.AllergyPage, "DalbeTro.Pages.Health.AllergyPage" },
            { PageKeys.Health.DoctorVisitPage, "DalbeTro.Pages.Health.DoctorVisitPage" },
            { PageKeys.Health.IllnessPage, "DalbeTro.Pages.Health.IllnessPage" },
            { PageKeys.Health.MedicineCabinetPage, "DalbeTro.Pages.Health.MedicineCabinetPage" },
            { PageKeys.Health.GrowthPercentilePage, "DalbeTro.Pages.Reporting.Health.GrowthPage" },
            { PageKeys.Health.ManualVaccinePage, "DalbeTro.Pages.Health.ManualVaccinePage" },
            { PageKeys.Health.ManualVitalStatPage, "DalbeTro.Pages.Health.ManualVitalStatPage" },
            { PageKeys.Health.MilestonePage, "DalbeTro.Pages.Health.MilestonePage" },
            { PageKeys.Health.SupplementPage, "DalbeTro.Pages.Health.SupplementPage" },

            { PageKeys.DailyActivity.DailyActivityMainPage, "DalbeTro.Pages.DailyActivities.DailyActivityMainPage" },
            { PageKeys.DailyActivity.BreastFeedingPage, "DalbeTro.Pages.DailyActivities.BreastFeedingPage" },
            { PageKeys.DailyActivity.BottleFeedingPage, "DalbeTro.Pages.DailyActivities.AddBottleFeedingPage" },
            { PageKeys.DailyActivity.DiaperChangePage, "DalbeTro.Pages.DailyActivities.DiaperChangePage" },
            { PageKeys.DailyActivity.PumpingPage, "DalbeTro.Pages.DailyActivities.PumpingPage" },
            { PageKeys.DailyActivity.SolidFoodFeedingPage, "DalbeTro.Pages.DailyActivities.AddSolidFoodFeedingPage" },
            { PageKeys.DailyActivity.SleepingPage, "DalbeTro.Pages.DailyActivities.SleepingPage" },
            { PageKeys.DailyActivity.TummyTimePage, "DalbeTro.Pages.DailyActivities.TummyTimePage" },
            { PageKeys.DailyActivity.CryingPage, "DalbeTro.Pages.DailyActivities.CryingPage" },
            { PageKeys.DailyActivity.AllFeedingsHistoryPage, "DalbeTro.Pages.DailyActivities.AllFeedingsHistoryPage" },

            { PageKeys.BabyCare.BabyCareMainPage, "DalbeTro.Pages.BabyCare.BabyCareMainPage" },
            { PageKeys.BabyCare.BathTimePage, "DalbeTro.Pages.BabyCare.BathTimePage" },
            { PageKeys.BabyCare.MassagePage, "DalbeTro.Pages.BabyCare.MassagePage" },
            { PageKeys.BabyCare.NailClippingPage, "DalbeTro.Pages.BabyCare.NailClippingPage" },
            { PageKeys.BabyCare.PlaytimePage, "DalbeTro.Pages.BabyCare.PlaytimePage" },
            { PageKeys.BabyCare.OralCarePage, "DalbeTro.Pages.BabyCare.OralCarePage" },
            { PageKeys.BabyCare.OutdoorPage, "DalbeTro.Pages.BabyCare.OutdoorPage" },
            { PageKeys.BabyCare.ReadingPage, "DalbeTro.Pages.BabyCare.ReadingPage" },

            { PageKeys.Reporting.ReportingMainPage, "DalbeTro.Pages.Reporting.ReportingMainPage" },
            { PageKeys.Reporting.ActivitySummaryPage, "DalbeTro.Pages.Reporting.DailyActivity.ActivitySummaryPage" },
            { PageKeys.Reporting.ActivityDetailPage, "DalbeTro.Pages.Reporting.DailyActivity.ActivityDetailPage" },
            { PageKeys.Reporting.GrowthPage, "DalbeTro.Pages.Reporting.Health.GrowthPage" },
            { PageKeys.Reporting.VaccinesPage, "DalbeTro.Pages.Reporting.Health.VaccinesPage" },
            { PageKeys.Reporting.ExportActivityDataPage, "DalbeTro.Pages.Reporting.Export.ExportActivityDataPage" },
            { PageKeys.Reporting.PediatricianReportPage, "DalbeTro.Pages.Reporting.PediatricianReport.PediatricianReportPage" },
            { PageKeys.Reporting.MilestoneReportPage, "DalbeTro.Pages.Reporting.Health.MilestoneReportPage" },
            { PageKeys.Reporting.ActivityStatsPage, "DalbeTro.Pages.Reporting.ActivityStatsPage" },

            { PageKeys.Events.ManageEventsPage, "DalbeTro.Pages.Event.ManageEventsPage" },
            { PageKeys.Events.AddEditEventPage, "DalbeTro.Pages.Event.AddEditEventPage" },
            { PageKeys.Events.EventDetailsPage, "DalbeTro.Pages.Event.EventDetailsPage" },
            { PageKeys.Events.EditReminderPage, "DalbeTro.Pages.Event.EditReminderPage" },

            { PageKeys.MilkBank.MilkBankMainPage, "DalbeTro.Pages.MilkBank.MilkBankMainPage" },
            { PageKeys.MilkBank.MilkBankSettingsPage, "DalbeTro.Pages.Settings.MilkBank.MilkBankMainSettingsPage" },
            { PageKeys.MilkBank.MilkBankGoalPage, "DalbeTro.Pages.MilkBank.MilkBankGoalPage" },
            { PageKeys.MilkBank.MilkBankDepositPage, "DalbeTro.Pages.MilkBank.MilkBankDepositPage" },
            { PageKeys.MilkBank.MilkBankTransferPage, "DalbeTro.Pages.MilkBank.MilkBankTransferPage" },
            { PageKeys.MilkBank.MilkBankTransferHistoryPage, "DalbeTro.Pages.MilkBank.MilkBankTransferHistoryPage" },
            { PageKeys.MilkBank.MilkBankWithdrawalPage, "DalbeTro.Pages.MilkBank.MilkBankWithdrawalPage" },
            { PageKeys.MilkBank.MilkBankWithdrawalHistoryPage, "DalbeTro.Pages.MilkBank.MilkBankWithdrawalHistoryPage" },
            { PageKeys.MilkBank.MilkBankViewSelectInventoryPage, "DalbeTro.Pages.MilkBank.MilkBankViewSelectInventoryPage" },
            { PageKeys.MilkBank.MilkBankTransferNewInventoryDetailsPage, "DalbeTro.Pages.MilkBank.MilkBankTransferNewInventoryDetailsPage" },
        };

        /// <summary>
        /// Pages that start a flow of their own: nothing before them can be gone back to.
        /// </summary>
        private static readonly HashSet<string> RootPageKeys = new HashSet<string>
        {
            PageKeys.MainPage,
            PageKeys.Settings.StartUp.StartPage,
            PageKeys.Settings.StartUp.WelcomePage,
            PageKeys.Settings.StartUp.SelectSignInMethodPageAsRoot,
        };

        /// <summary>
        /// Both lookups fail synchronously, before any task exists, so the caller sees the
        /// exception at the call rather than on await. A null key throws ArgumentNullException from
        /// TryGetValue.
        /// </summary>
        public Task NavigateToAsync(string pageName)
        {
            if (!PageTypeNames.TryGetValue(pageName, out var typeName))
            {
                throw new ArgumentException("No page is registered for " + pageName, nameof(pageName));
            }

            // Assembly.GetType needs the full namespace-qualified name and returns null, rather
            // than throwing, when the type is absent; the next check turns that null into an
            // error.
            var pageType = typeof(NavigationService).GetTypeInfo().Assembly.GetType(typeName);

            if (pageType == null)
            {
                throw new InvalidOperationException("The page for " + pageName + " (" + typeName + ") is not in this build.");
            }

            // Page construction and navigation run on the UI thread. The returned task completes
            // once the push or root swap has finished, and exceptions from the page constructor
            // surface through it.
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                // This needs a public parameterless constructor. If the constructor throws,
                // Activator wraps the exception in TargetInvocationException.
                var page = (Page)Activator.CreateInstance(pageType);
                var navigationPage = App.NavigationPage;

                // The navigation is logged before navigating, so a push that fails is still
                // counted. The ?. skips logging when no analytics service is set.
                GlobalServices.Analytics?.TrackPageNavigation(pageName);

                // For example, WelcomePage clears the stack, while a RegisterPage pushed after it
                // can be popped back to WelcomePage.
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

                // A modal page hides the stack beneath it, so it is closed first, and the stack is
                // left alone on that call.
                if (navigation.ModalStack.Count > 0)
                {
                    await navigation.PopModalAsync();
                }
                else if (navigation.NavigationStack.Count > 1)
                {
                    // The root page is never popped: when only one page is on the stack, the call
                    // does nothing.
                    await navigation.PopAsync();
                }
            });
        }

        /// <summary>
        /// Asks the page on top to scroll its content back to the start, when it can.
        /// </summary>
        public void ScrollToTop()
        {
            // The callback is queued without waiting, so the call returns before the scroll
            // happens and no error reaches the caller.
            Device.BeginInvokeOnMainThread(() =>
            {
                var page = App.NavigationPage?.CurrentPage;

                // For tabbed content, the selected tab's page is the one scrolled.
                if (page is TabbedPage tabbedPage)
                {
                    page = tabbedPage.CurrentPage;
                }

                // Only a ScrollView that is the page's direct Content is scrolled. A ScrollView
                // nested inside a layout, or any other page type, is left as it is.
                if (page is ContentPage contentPage && contentPage.Content is ScrollView scrollView)
                {
                    // The returned task isn't awaited, so the animated scroll may still be running
                    // when the callback ends.
                    scrollView.ScrollToAsync(0, 0, true);
                }
            });
        }

        public Task PopToRootPage(bool animate = true)
        {
            // Leaves only the first page of the stack; after SetRootPageAsync, that is the root
            // page set most recently.
            return Device.InvokeOnMainThreadAsync(() => App.NavigationPage.PopToRootAsync(animate));
        }

        private static async Task SetRootPageAsync(NavigationPage navigationPage, Page page)
        {
            // The new page is pushed first so it is already showing before older pages are
            // removed, and the stack is never empty. There is no animation because the old stack
            // is about to disappear.
            await navigationPage.PushAsync(page, false);

            // ToList takes a snapshot because RemovePage changes NavigationStack during the loop.
            // For example, a stack of Welcome and Register, with Main then pushed as root, is left
            // holding only Main.
            foreach (var previousPage in navigationPage.Navigation.NavigationStack.Where(p => p != page).ToList())
            {
                navigationPage.Navigation.RemovePage(previousPage);
            }
        }
    }
}
