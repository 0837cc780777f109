/*
 * Saves three days of entries for the demo child straight into the container's stores, then checks
 * the figures two reporting views compute from them. The stats check opens the stats page through
 * its menu item and switches to bottle feeding the moment the view model first reports busy with
 * all activities selected, then reads the chart's daily bottle amounts. The report check opens the
 * pediatrician page and reads the per-session breast-feeding minutes its data loader returns.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using DalbeTro.Pages.Reporting;
using DalbeTro.Pages.Reporting.ActivityStatsParts;
using DalbeTro.Pages.Reporting.PediatricianReport;
using DalbeTro.Tests.Android;
using DalbeTro.Tests.Pages;
using FenraVel.Common.PCL.ViewModels.Reporting;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.Enums.Reporting;
using Xamarin.Forms;
using Xunit;

namespace DalbeTro.Tests.Reporting
{
    /// <summary>The figures the stats page and the pediatrician report show for entries logged over a few days.</summary>
    [Collection(AndroidHostCollection.Name)]
    public class ReportFiguresTests
    {
        /// <summary>
        /// Three days of a bottle (1, 2 and 3 oz), a sleep, a breast feeding (10 minutes left, 5 right) and a
        /// diaper: a dozen entries, each counted as the app counts a recorded entry.
        /// </summary>
        private static void LogThreeDays()
        {
            var container = App.CommonBootStrapper.Container;
            var child = GlobalSettings.AppSettings.SelectedChild.ChildId;
            // Day d lies d days back and has a d oz bottle, so ordered by date the amounts are 3,
            // 2 and 1.
            for (var day = 1; day <= 3; day++)
            {
                var date = DateTime.Today.AddDays(-day);
                container.Resolve<IChildActivityStore<BottleFeeding>>().SaveActivity(new BottleFeeding { ChildId = child, OccurredDate = date.AddHours(9), ContentItems = { new BottleFeedingContent { Amount = day, Contents = "Formula" } } });
                container.Resolve<IChildActivityStore<Sleeping>>().SaveActivity(new Sleeping { ChildId = child, OccurredDate = date.AddHours(13), EndedAt = date.AddHours(14) });
                container.Resolve<IChildActivityStore<BreastFeeding>>().SaveActivity(new BreastFeeding { ChildId = child, OccurredDate = date.AddHours(7), LeftBreastSessionLengthInSeconds = 600, RightBreastSessionLengthInSeconds = 300 });
                container.Resolve<IChildActivityStore<DiaperChange>>().SaveActivity(new DiaperChange { ChildId = child, OccurredDate = date.AddHours(8), Type = DiaperChangeTypeEnum.Wet });
                // One recording per saved entry, four a day, makes twelve in all.
                foreach (var kind in new[] { ValidMenuItems.BottleFeeding, ValidMenuItems.Sleeping, ValidMenuItems.BreastFeeding, ValidMenuItems.Diaper })
                    GlobalSettings.AppSettings.MarketingAnalytics.ActivityTypeRecorded(kind);
            }
        }

        [Fact]
        public void StatsForAUserWithMoreThanTenEntriesOpenOnAChartAndShowBottleFeedingChosenWhileLoading()
        {
            var activity = DemoApp.Start();
            try
            {
                LogThreeDays();

                // A tap on the menu item; Bottle Feeding is chosen as soon as the page shows busy with its first load.
                var menuItem = App.Locator.GetAllAvailableMenuItems().Single(m => m.GoToPage == GlobalConstants.Pages.Reporting.ActivityStatsPage);
                ActivityStatsViewModel vm = null;
                var opened = ValidMenuItems.Unknown;
                // The menu command, the read of the initial selection and the handler registration
                // all run together on the main thread.
                Looper.MainLooper.Invoke(() =>
                {
                    App.Locator.ExecuteMenuItem.Execute(menuItem);
                    vm = App.Locator.ActivityStatsViewModel;
                    // Captures the selection the menu leaves, before the handler below changes it.
                    opened = vm.SelectedActivity;
                    vm.PropertyChanged += (s, e) =>
                    {
                        // Only fires while busy with All selected; once BottleFeeding is set the
                        // condition no longer holds, and the change is posted rather than made
                        // inside the notification.
                        if (e.PropertyName == nameof(vm.IsBusy) && vm.IsBusy && vm.SelectedActivity == ValidMenuItems.All)
                            Device.BeginInvokeOnMainThread(() => vm.SelectedActivity = ValidMenuItems.BottleFeeding);
                    };
                });
                var page = Assert.IsType<ActivityStatsPage>(AndroidHost.Settle(activity));

                Assert.Equal(ValidMenuItems.All, opened);
                // Opening via the menu leaves the one-week range selected.
                Assert.Equal(DateRangeEnum.Week1, vm.SelectedDateRange);
                Assert.IsType<BottleFeedingStatsPanel>(page.FindByName<ContentView>("StatsPanelHost").Content);
                Assert.False(vm.IsBusy);
                // Only days before today are compared, since no entry was logged today.
                var days = vm.BottleFeedingStatViewModelPart.TotalDailyAmountChartItems.DailyItems.Where(c => c.Date < DateTime.Today);
                Assert.Equal(new[] { 3m, 2m, 1m }, days.OrderBy(c => c.Date).Select(c => c.Value));
                Assert.True(vm.BottleFeedingStatViewModelPart.IsAnyBottleFeeding);
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        [Fact]
        public void ThePediatricianReportGivesTheBreastFeedingMinutesPerSession()
        {
            var activity = DemoApp.Start();
            try
            {
                LogThreeDays();
                AndroidHost.WaitFor(DemoApp.Navigation.NavigateToAsync(GlobalConstants.Pages.Reporting.PediatricianReportPage));
                var page = Assert.IsType<PediatricianReportPage>(AndroidHost.Settle(activity));

                // The figures the page's report formats with "####" into its breast-feeding table.
                var figures = Task.Run(() => ((PediatricianReportViewModel)page.BindingContext).LoadData()).Result.DailyAverageOrMedianData;

                // LoadData runs on a pool thread and is waited for with Result. Each day holds one
                // session of 600 s left and 300 s right, that is 10 and 5 minutes or 15 in all,
                // and three identical days keep those values. "####" prints whole numbers without
                // decimals or leading zeros, and a zero as an empty string.
                Assert.Equal("15", figures.BreastFeedingMinsPerSession.ToString("####"));
                Assert.Equal("10", figures.BreastFeedingLBMinsPerSession.ToString("####"));
                Assert.Equal("5", figures.BreastFeedingRBMinsPerSession.ToString("####"));
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }
    }
}
