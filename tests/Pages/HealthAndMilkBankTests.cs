/*
 * Drives the demo app on an Android host through its health charts and milk bank pages, as xUnit
 * facts in the shared AndroidHost collection. Each fact starts an activity (the demo, or a
 * signed-up user on a fresh home) and opens pages by menu item or page key. It then sets view
 * model properties on the main thread, runs commands, confirms the dialog a save raises, and
 * asserts on chart series, view models and the family's milk bank state manager. The Deposit
 * helper makes a deposit through the deposit page and is also used outside this class; Items
 * copies a chart series' items to a list. Every fact stops its activity in a finally block, so a
 * failed assertion still closes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.BillingClient.Api;
using Android.Content;
using DalbeTro.Android;
using DalbeTro.Common.CustomControls;
using DalbeTro.Pages.MilkBank.Parts;
using DalbeTro.Pages.Health.InputPanels.PanelParts;
using DalbeTro.Tests.Android;
using FenraVel.Common.PCL.ViewModels.MilkBank;
using FenraVel.Common.Services;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Health;
using FenraVel.Resx.MilkBank;
using FenraVel.ViewModels.Reporting.Health;
using FenraVel.ViewModels.Reporting.Health.Parts;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xunit;
using static DalbeTro.Tests.Android.AndroidHost;

namespace DalbeTro.Tests.Pages
{
    /// <summary>
    /// The health charts (fever, growth) and the milk bank (transfer, withdrawal, deposit expiry), used
    /// from the demo's start as a person would.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class HealthAndMilkBankTests
    {
        /// <summary>
        /// Saves three temperature readings, builds a fever chart over the illness page's entries,
        /// and checks that every reading's time is among the chart's X values.
        /// </summary>
        [Fact]
        public void ThreeTemperatureReadingsGiveAFeverChartWhosePointsCarryTheirTimes()
        {
            var activity = DemoApp.Start();
            try
            {
                // Five, three and one hours ago: three distinct times, so each one must be found
                // on its own among the chart's points.
                var times = new[] { DateTime.Now.AddHours(-5), DateTime.Now.AddHours(-3), DateTime.Now.AddHours(-1) };
                foreach (var time in times)
                {
                    // The page is reopened for each reading, and its AddNewActivity is the entry
                    // filled in; dynamic is used because the view model's type is not named here.
                    dynamic vm = DemoApp.OpenMenuItem(activity, GlobalConstants.Pages.Health.IllnessPage).BindingContext;
                    dynamic illness = vm.AddNewActivity;
                    illness.OccurredDate = time;
                    illness.Temperature = 101.2m;
                    Run((ICommand)vm.SaveNewActivityCommand);
                    // Waits for the save to settle before the next reading reopens the page.
                    AndroidHost.Settle(activity);
                }

                // The chart over the illness page's readings (its view model fresh, as the menu gives it).
                SfChart chart = null;
                DemoApp.OpenMenuItem(activity, GlobalConstants.Pages.Health.IllnessPage);
                // The chart is a Xamarin.Forms view, so it is built on the main thread; Result
                // blocks until it exists.
                var feverChart = Device.InvokeOnMainThreadAsync(() => new IllnessFeverChart()).Result;
                // Polls until the chart control is present and its first series lists at least
                // three items; the assignment inside the lambda keeps the found chart for the
                // checks below, and at least three allows for readings the demo already holds.
                Assert.True(WaitFor(() => (chart = feverChart.Children.OfType<SfChart>().SingleOrDefault()) != null && Items(chart.Series[0]).Count >= 3));

                // Each point's X is the time its reading was taken.
                var series = chart.Series[0];
                // Reads each item's X value by reflection through the series' XBindingPath, so the
                // check follows whichever property the chart binds; a missing property gives null
                // rather than throwing.
                var xs = Items(series).Cast<Illness>().Select(i => i.GetType().GetProperty(series.XBindingPath)?.GetValue(i)).ToList();
                foreach (var time in times)
                    Assert.Contains(time, xs);
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        /// <summary>
        /// Saves three length measurements for the demo's girl, then checks the growth chart's
        /// percentile curves and her points, the switch to CDC curves and to the other units, and
        /// how the time span filters points once she is made older.
        /// </summary>
        [Fact]
        public void AGirlsGrowthChartHoldsThePercentileCurvesAndHerPoints()
        {
            var activity = DemoApp.Start();
            try
            {
                // Three measurements of the demo's girl (born 46 days ago).
                var birth = GlobalSettings.AppSettings.SelectedChild.BirthDate.Value;
                // Days after birth and length; the length is marked metric just below.
                foreach (var (days, length) in new[] { (10, 52m), (25, 54m), (40, 56m) })
                {
                    dynamic vm = DemoApp.OpenMenuItem(activity, GlobalConstants.Pages.Health.ManualVitalStatPage).BindingContext;
                    dynamic stat = vm.AddNewActivity;
                    stat.OccurredDate = birth.AddDays(days);
                    stat.VitalStat.Length = length;
                    stat.VitalStat.IsLengthMetric = true;
                    // Cleared so that NextDialog returns the dialog this save raises and not an
                    // older one.
                    ClearDialogs();
                    Run((ICommand)vm.SaveNewActivityCommand);
                    // Yes, save it in the past.
                    Press(NextDialog(), DialogButtonType.Positive);
                    AndroidHost.Settle(activity);
                }

                // The growth page is a TabbedPage, and its first tab's content holds the chart and
                // the scale picker.
                var page = DemoApp.OpenMenuItem(activity, GlobalConstants.Pages.Reporting.GrowthPage);
                var growth = (GrowthViewModel)page.BindingContext;
                var chart = Descendants(((ContentPage)((TabbedPage)page).Children[0]).Content).OfType<SfChart>().Single();
                // The points load after the page opens, so the count is polled; exactly three, the
                // measurements saved above.
                Assert.True(WaitFor(() => growth.ActualGrowth.Count == 3));

                // The WHO curves the legend names (3rd to 97th), each a line, and her three points.
                Assert.Equal(new[] { 3, 25, 50, 75, 97 }, growth.Percentiles.Keys.OrderBy(k => k));
                // Five percentile curves plus one series for her own points.
                Assert.Equal(6, chart.Series.Count);
                Assert.All(chart.Series.Take(5), s => Assert.True(Items(s).Count >= 2));
                // The points series binds to the view model's own collection, the same object and
                // not a copy.
                Assert.Same(growth.ActualGrowth, chart.Series[5].ItemsSource);
                // The third series is taken as the 50th percentile, which holds when the curves
                // follow the key order 3, 25, 50, 75, 97.
                var median = (PercentilePoint)Items(chart.Series[2])[0];
                Assert.Equal(49.148m, median.MetricValue);
                // The series' Y binding path must resolve to the metric or the non-metric value
                // according to IsMetric.
                Assert.Equal(growth.IsMetric ? median.MetricValue : median.NonMetricValue, median.GetType().GetProperty(chart.Series[2].YBindingPath).GetValue(median));

                // CDC curves and the other units (the demo's are imperial) reload the chart.
                var scalePicker = Descendants(((ContentPage)((TabbedPage)page).Children[0]).Content).OfType<Picker>().Single(p => p.ItemsSource == growth.AvailableChartScales);
                // Set on the main thread, as the picker's own selection would be; Wait blocks
                // until it is done.
                Device.InvokeOnMainThreadAsync(() => scalePicker.SelectedItem = GrowthChartScaleTypeEnum.CDC).Wait();
                // Checked at once without polling, so the curves must already be reloaded from the
                // CDC table when the main-thread call returns.
                Assert.Equal(49.286m, ((PercentilePoint)Items(chart.Series[2])[0]).MetricValue);
                // Flips the units from whatever the demo started with.
                Device.InvokeOnMainThreadAsync(() => growth.IsMetric = !growth.IsMetric).Wait();
                // Every series, her points included, rebinds Y to the property of the new units.
                Assert.All(chart.Series, s => Assert.Equal(growth.IsMetric ? "MetricValue" : "NonMetricValue", s.YBindingPath));
                // Still six after both reloads: the curves are replaced, not added to.
                Assert.Equal(6, chart.Series.Count);

                // Had she been born 575 days ago, her points would be at 539, 554 and 569 days:
                // all three within two years, only the first within eighteen months.
                var child = GlobalSettings.AppSettings.SelectedChild;
                // Her points stay 36, 21 and 6 days ago (46 minus 10, 25 and 40), so their ages
                // become 575 minus those; eighteen months is about 548 days, so only 539 falls
                // inside it, while two years (about 730) holds all three.
                child.BirthDate = DateTime.Today.AddDays(-575);
                try
                {
                    // Clearing the locator's growth view model and reading it back gives a new
                    // one, built on the main thread, which takes its time span from the child's
                    // new age.
                    var older = Device.InvokeOnMainThreadAsync(() => { App.Locator.GrowthViewModel = null; return App.Locator.GrowthViewModel; }).Result;
                    Assert.Equal(TimeSpanEnum.ZeroTo24Months, older.SelectedTimeSpan);
                    Assert.True(WaitFor(() => older.ActualGrowth.Count == 3));
                    // Narrowing the span to eighteen months filters the points at once, with no
                    // polling.
                    Device.InvokeOnMainThreadAsync(() => older.SelectedTimeSpan = TimeSpanEnum.ZeroTo18Months).Wait();
                    Assert.Single(older.ActualGrowth);
                }
                finally
                {
                    // The selected child is shared app state, so her birth date is put back even
                    // when an assertion fails.
                    child.BirthDate = birth;
                }
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        /// <summary>
        /// Deposits into the freezer and the deep freezer, transfers the freezer item to the deep
        /// freezer, checks the transfer history's sort picker, then withdraws the deep freezer item
        /// and checks each balance.
        /// </summary>
        [Fact]
        public void ATransferFromTheFreezerReachesTheDeepFreezerAndAWithdrawalFromItLowersIt()
        {
            var activity = DemoApp.Start();
            try
            {
                var item = Deposit(activity, InventoryLocationEnum.Freezer, 4m);
                var withdrawn = Deposit(activity, InventoryLocationEnum.DeepFreezer, 5m);
                // The state manager of the selected family, whose balances are the ones checked
                // here.
                var state = FenraVel.ViewModels.ViewModelLocator.GetMilkBankStateManager(GlobalSettings.AppSettings.SelectedFamily.FamilyId);
                // Balances taken after both deposits serve as baselines, so the checks hold
                // whatever the demo already stores.
                var freezer = state.GetBalance(InventoryLocationEnum.Freezer);
                var deepFreezer = state.GetBalance(InventoryLocationEnum.DeepFreezer);

                // Transfer the freezer's item to the deep freezer.
                App.Locator.MilkBankTransferViewModel = null;
                // Cleared first so the transfer page opens on a new view model rather than one
                // left by earlier use.
                var transfer = (MilkBankTransferViewModel)DemoApp.Open(activity, GlobalConstants.Pages.MilkBank.MilkBankTransferPage).BindingContext;
                // Loads one item into the transfer; the destination is chosen by the view model
                // itself, as the next assertion shows.
                Device.InvokeOnMainThreadAsync(() => transfer.PrepSingleItemForTransfer(item)).Wait();
                Assert.Equal(InventoryLocationEnum.DeepFreezer, transfer.TransferRequest.TransferToLocation);
                ClearDialogs();
                Run(transfer.PerformTransferCommand);
                Press(NextDialog(), DialogButtonType.Positive);
                // For example, a freezer at 10 goes to 6 once the 4 leaves it, and the deep
                // freezer rises by the same 4.
                Assert.True(WaitFor(() => state.GetBalance(InventoryLocationEnum.Freezer) == freezer - 4m));
                Assert.Equal(deepFreezer + 4m, state.GetBalance(InventoryLocationEnum.DeepFreezer));

                // The transfer history's sort picker names each order as it sorts.
                var history = DemoApp.Open(activity, GlobalConstants.Pages.MilkBank.MilkBankTransferHistoryPage);
                // The first picker whose items are sort options; only the two transfer-date orders
                // are offered, newest first.
                var sortPicker = Descendants(history).OfType<Picker>().First(p => p.ItemsSource is IEnumerable<InventorySortOptionEnum>);
                Assert.Equal(new[] { InventorySortOptionEnum.TransferDateNewestToOldest, InventorySortOptionEnum.TransferDateOldestToNewest }, sortPicker.ItemsSource.Cast<InventorySortOptionEnum>());
                // The picker's display items are the localized name of each option, in the same
                // order as the options.
                Assert.Equal(new[] { FenraVel.Resx.Enums.Locale_MilkBankEnums.SortOption_TransferDateNewestToOldest, FenraVel.Resx.Enums.Locale_MilkBankEnums.SortOption_TransferDateOldestToNewest }, sortPicker.Items);

                // Withdraw one deep freezer item.
                App.Locator.MilkBankWithdrawalViewModel = null;
                var withdrawal = (MilkBankWithdrawalViewModel)DemoApp.Open(activity, GlobalConstants.Pages.MilkBank.MilkBankWithdrawalPage).BindingContext;
                Assert.Contains(InventoryLocationEnum.DeepFreezer, withdrawal.AvailableLocations);
                // Withdraws the 5 deposited into the deep freezer above.
                Device.InvokeOnMainThreadAsync(() => withdrawal.PrepSingleItemForWithdraw(withdrawn)).Wait();
                ClearDialogs();
                Run(withdrawal.PerformWithdrawalCommand);
                Press(NextDialog(), DialogButtonType.Positive);
                // The baseline already held that 5, so after the transfer in and the withdrawal
                // the balance is the baseline plus 4 minus 5, one less than it was.
                Assert.True(WaitFor(() => state.GetBalance(InventoryLocationEnum.DeepFreezer) == deepFreezer + 4m - 5m));
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        /// <summary>
        /// Signs up a new user with the milk bank purchased, changes the expiry rules, and checks
        /// that the next freezer deposit expires four months after its deposit date.
        /// </summary>
        [Fact]
        public void ADepositRightAfterChangingTheExpiryRulesExpiresByTheNewRule()
        {
            // A new user who bought the milk bank (the demo's stores answer at once, a user's from disk), two deposits.
            AndroidHost.UseFreshHome();
            // The purchase is recorded under the id milkbank before sign-up.
            PlayStore.AddPurchase("milkbank");
            // freshHome is false because the fresh home was already set up above, before the
            // purchase was added.
            var activity = SignUp(freshHome: false);
            try
            {
                Deposit(activity, InventoryLocationEnum.Freezer, 2m);
                Deposit(activity, InventoryLocationEnum.DeepFreezer, 3m);

                // Expiration Settings: freezer 4 months, deep freezer 9, saved.
                var settingsPage = (DalbeTro.Pages.Settings.MilkBank.MilkBankMainSettingsPage)DemoApp.Open(activity, GlobalConstants.Pages.MilkBank.MilkBankSettingsPage);
                // The settings command is posted to the main thread without waiting; Settle then
                // returns the page it opens, whose binding context is the settings view model.
                Device.BeginInvokeOnMainThread(() => settingsPage.ExpirationSettingsCommand.Execute(null));
                var settings = (MilkBankSettingsViewModel)AndroidHost.Settle(activity).BindingContext;
                settings.SettingsForEdit.DefaultFreezerExpirationMonths = 4;
                settings.SettingsForEdit.DefaultDeepFreezerExpirationMonths = 9;
                Run(settings.SaveSettingsCommand);
                AndroidHost.Settle(activity);

                // The next deposit, into the freezer.
                var item = Deposit(activity, InventoryLocationEnum.Freezer, 4m, expiresInMonths: 4);
                var state = FenraVel.ViewModels.ViewModelLocator.GetMilkBankStateManager(GlobalSettings.AppSettings.SelectedFamily.FamilyId);
                // The stored item, read back from the state manager, keeps the four-month expiry.
                Assert.Equal(item.DepositedOn.AddMonths(4), state.GetInventoryItem(item.Id).ExpiresOn);
            }
            finally
            {
                // Started through SignUp, so it is stopped through AndroidHost rather than the
                // demo.
                AndroidHost.Stop(activity);
            }
        }

        /// <summary>
        /// A deposit given its own four-month expiry, then edited to a day-earlier deposit date,
        /// must keep four months from the new date rather than take the freezer's default.
        /// </summary>
        [Fact]
        public void AnEditedDepositDateKeepsTheItemsOwnShelfLife()
        {
            var activity = DemoApp.Start();
            try
            {
                // A freezer deposit kept for 4 months, not the freezer's default.
                App.Locator.MilkBankDepositViewModel = null;
                var deposit = (MilkBankDepositViewModel)DemoApp.Open(activity, GlobalConstants.Pages.MilkBank.MilkBankDepositPage).BindingContext;
                Assert.True(WaitFor(() => !deposit.IsBusy));
                // Both values are set on the main thread, the expiry as four months after the date
                // the page filled in.
                Device.InvokeOnMainThreadAsync(() => { deposit.InventoryItem.DepositAmount = 3m; deposit.InventoryItem.ExpiresOn = deposit.InventoryItem.DepositedOn.AddMonths(4); }).Wait();
                ClearDialogs();
                Run(deposit.SaveInventoryItemCommand);
                Press(NextDialog(), DialogButtonType.Positive);
                AndroidHost.Settle(activity);
                var state = FenraVel.ViewModels.ViewModelLocator.GetMilkBankStateManager(GlobalSettings.AppSettings.SelectedFamily.FamilyId);
                // The stored item, whose id and date are the ones the edit below starts from.
                var item = state.GetInventoryItem(deposit.InventoryItem.Id);

                // Opened from the inventory and edited: deposited a day earlier.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new FenraVel.Common.PCL.ViewModels.Messages.DisplayMilkBankInventoryItemMessage(item));
                var details = Assert.IsType<DalbeTro.Pages.MilkBank.MilkBankViewItemDetailsPage>(AndroidHost.Settle(activity));
                Run(details.EditItemCommand);
                // The edit command opens the deposit page again, with a view model holding the
                // item.
                var edit = (MilkBankDepositViewModel)AndroidHost.Settle(activity).BindingContext;
                var depositedOn = item.DepositedOn.AddDays(-1);
                Device.InvokeOnMainThreadAsync(() => edit.InventoryItem.DepositedOn = depositedOn).Wait();
                Run(edit.SaveInventoryItemCommand);
                AndroidHost.Settle(activity);
                // Moving the deposit a day earlier moves the expiry a day earlier too, still four
                // months on.
                Assert.Equal(depositedOn.AddMonths(4), state.GetInventoryItem(item.Id).ExpiresOn);
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        /// <summary>
        /// Checks that the freezer inventory's balance label shows the view model's amount string,
        /// both before and after a label filter leaves nothing listed.
        /// </summary>
        [Fact]
        public void TheFreezerInventorysBalanceFollowsItsFilter()
        {
            var activity = DemoApp.Start();
            try
            {
                var milkBank = Assert.IsType<DalbeTro.Pages.MilkBank.MilkBankMainPage>(DemoApp.OpenMenuItem(activity, GlobalConstants.Pages.MilkBank.MilkBankMainPage));
                Deposit(activity, InventoryLocationEnum.Freezer, 4m);
                // Opens the freezer inventory as the main page's button does.
                Tap(() => milkBank.ViewFreezerInventoryCommand.Execute(null));
                var inventory = Assert.IsType<DalbeTro.Pages.MilkBank.MilkBankViewSelectInventoryPage>(AndroidHost.Settle(activity));
                var vm = App.Locator.MilkBankViewSelectInventoryViewModel;
                // The value is the last label inside the labeled content headed by the shared
                // Balance label.
                var balance = Descendants(inventory).OfType<DalbeTro.Common.CustomControls.LabeledContent>()
                    .Single(c => c.HeaderLabel == FenraVel.Resx.MilkBank.Locale_MilkBank_Shared.Balance_Label).Children.OfType<Label>().Last();
                Assert.Equal(vm.AmountDisplayedAsString, balance.Text);

                // A label filter that no portion matches: nothing is listed, and the balance shows none.
                Tap(() => vm.LabelFilter = "no such label");
                Assert.Empty(vm.InventoryItems);
                // The label still shows the view model's string, now for an empty list.
                Assert.Equal(vm.AmountDisplayedAsString, balance.Text);
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        /// <summary>A deposit made on the deposit page, as the milk bank's Make a Deposit opens it.</summary>
        [Fact]
        public void LeavingTheSelectPageWithNoBulkPortionBlanksTheWithdrawalsNewBalance()
        {
            var activity = DemoApp.Start();
            try
            {
                // A bulk portion of 20 in the freezer, which the withdrawal's select page can
                // offer.
                var bulk = Deposit(activity, InventoryLocationEnum.Freezer, 20m, type: InventoryTypeEnum.Bulk);

                // A bulk withdrawal; the panel's Select Inventory button, the portion ticked, Select.
                App.Locator.MilkBankWithdrawalViewModel = null;
                var page = DemoApp.Open(activity, GlobalConstants.Pages.MilkBank.MilkBankWithdrawalPage);
                var withdrawal = (MilkBankWithdrawalViewModel)page.BindingContext;
                // Choosing Bulk makes the withdrawal use the select-inventory panel found next.
                Device.InvokeOnMainThreadAsync(() => withdrawal.SelectedInventoryType = InventoryTypeEnum.Bulk).Wait();
                var panel = Descendants(page).OfType<SelectInventoryForTransferOrWithdrawalPanel>().Single();
                // The panel's new-balance label, read directly after each selection.
                var newBalance = (Label)Descendants(panel).OfType<LabeledContent>().Single(c => c.HeaderLabel == Locale_MilkBank_Shared.Balance_Label).Content;
                Run(panel.SelectInventoryCommand);
                var select = (MilkBankViewSelectInventoryViewModel)AndroidHost.Settle(activity).BindingContext;
                // Ticks the row of the bulk deposit, found by id, on the main thread.
                Device.InvokeOnMainThreadAsync(() => select.InventoryItems.Single(i => i.Item.Id == bulk.Id).Selected = true).Wait();
                Run(select.SelectInventoryCommand);
                AndroidHost.Settle(activity);
                // Selecting a portion fills the withdrawal's bulk item and a new balance.
                Assert.Equal(bulk.Id, withdrawal.SelectedBulkItem?.Id);
                Assert.False(string.IsNullOrEmpty(newBalance.Text));

                // Again, and back with nothing ticked: no portion, so no new balance either.
                Run(panel.SelectInventoryCommand);
                // The select page is reopened and confirmed at once, with no row ticked.
                Run(((MilkBankViewSelectInventoryViewModel)AndroidHost.Settle(activity).BindingContext).SelectInventoryCommand);
                AndroidHost.Settle(activity);
                Assert.Null(withdrawal.SelectedBulkItem);
                // The label's text is also the failure message, so an unexpected balance shows in
                // the output.
                Assert.True(string.IsNullOrEmpty(newBalance.Text), newBalance.Text);
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        /// <summary>A deposit made on the deposit page, as the milk bank's Make a Deposit opens it.</summary>
        internal static FenraVel.Models.MilkBank.InventoryItem Deposit(MainActivity activity, InventoryLocationEnum location, decimal amount, int? expiresInMonths = null, InventoryTypeEnum type = InventoryTypeEnum.Individual)
        {
            // Cleared so that the deposit page opens on a new view model and a new item.
            App.Locator.MilkBankDepositViewModel = null;
            var deposit = (MilkBankDepositViewModel)DemoApp.Open(activity, GlobalConstants.Pages.MilkBank.MilkBankDepositPage).BindingContext;
            // The page fills in its defaults while busy, so nothing is set or checked before it is
            // done.
            Assert.True(WaitFor(() => !deposit.IsBusy));
            // The expiry the page shows when it opens (the freezer's, by the rule in force).
            if (expiresInMonths != null)
                Assert.Equal(deposit.InventoryItem.DepositedOn.AddMonths(expiresInMonths.Value), deposit.InventoryItem.ExpiresOn);
            // Location, amount and type are set together on the main thread; the expiry is left as
            // the page filled it in.
            Device.InvokeOnMainThreadAsync(() => { deposit.InventoryItem.Location = location; deposit.InventoryItem.DepositAmount = amount; deposit.InventoryItem.Type = type; }).Wait();
            ClearDialogs();
            Run(deposit.SaveInventoryItemCommand);
            // Confirms the dialog the save raises.
            Press(NextDialog(), DialogButtonType.Positive);
            AndroidHost.Settle(activity);
            // The page's own item, which callers use for its id and deposit date.
            return deposit.InventoryItem;
        }


        /// <summary>
        /// Copies the series' items into a list, so the result does not change when the source
        /// changes later.
        /// </summary>
        private static IList Items(ChartSeries series) => ((IEnumerable)series.ItemsSource).Cast<object>().ToList();

    }
}
