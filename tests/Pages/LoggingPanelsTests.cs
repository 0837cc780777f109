/*
 * Logs daily activities through each activity page's input panel, tapping the panel's own buttons,
 * timers and pickers and setting its entries on the Android main looper. OpenPanel opens a page
 * from the menu and returns its dynamic view model with its panel; Save sets a comment, runs the
 * save command, waits for the entry to reach the history and returns the stored activity, which
 * the facts then check. The Tap helpers click a button on the main looper and wait for it to go
 * idle, and the timer overload sleeps in real time, so timing checks allow about a second of
 * slack. Pick adds a named item through a picker's pages and picks it. Every fact stops its
 * activity in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using DalbeTro.Android;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls.ReferenceData;
using DalbeTro.Pages.Base;
using DalbeTro.Pages.DailyActivities.InputPanels.PanelParts;
using DalbeTro.Tests.Android;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Setting;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Base.Interfaces;
using FenraVel.ViewModels.Main.GlanceParts;
using Xamarin.Forms;
using Xunit;
using static DalbeTro.Tests.Android.AndroidHost;

namespace DalbeTro.Tests.Pages
{
    /// <summary>
    /// The activity pages' input panels used through their own buttons, from the start (the demo flow),
    /// as a person logs a pumping, a sleep, a breast feeding, a bottle and a crying.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class LoggingPanelsTests
    {
        /// <summary>
        /// Times a pumping on the left then the right side, enters both amounts and ticks the
        /// deposit box; after saving, the deposit page it opens is saved too and the milk must
        /// reach the bank.
        /// </summary>
        [Fact]
        public async Task APumpingTimedLeftThenRightWithDepositSavesItsLengthsAndAmountsAndAddsItsMilkToTheBank()
        {
            var activity = DemoApp.Start();
            try
            {
                var (vm, panel) = OpenPanel(activity, GlobalConstants.Pages.DailyActivity.PumpingPage);
                var types = Descendants(panel).OfType<ButtonGroup<PumpingTypeEnum>>().Single();
                var timer = Descendants(panel).OfType<TimerButton>().Single();

                // The type buttons are told apart by StyleId; switching side between timer runs
                // gives each side its own length.
                Tap(Descendants(types).OfType<Button>().Single(b => b.StyleId == "LeftButton"));
                Tap(timer, 2);
                Tap(Descendants(types).OfType<Button>().Single(b => b.StyleId == "RightButton"));
                Tap(timer, 1);
                // The numeric entries in panel order, taken here as left amount then right amount.
                var amounts = Descendants(panel).OfType<cEntry>().Where(e => e.Keyboard == Keyboard.Numeric).ToList();
                Looper.MainLooper.Invoke(() => { amounts[0].Text = "2"; amounts[1].Text = "3"; });
                // The panel's one checkbox, which asks for the milk to be deposited.
                Looper.MainLooper.Invoke(() => Descendants(panel).OfType<cCheckBox>().Single().IsChecked = true);

                var saved = (Pumping)Save(vm, "pumped");
                // Two seconds of timing, allowing up to one more for the taps themselves.
                Assert.InRange(saved.LeftSessionLengthInSeconds, 2, 3);
                Assert.InRange(saved.RightSessionLengthInSeconds, 1, 2);
                Assert.Equal((2m, 3m), (saved.LeftAmount, saved.RightAmount));

                // Saving opens the deposit of the pumped milk; its own save puts it in the bank.
                dynamic deposit = AndroidHost.Settle(activity).BindingContext;
                Assert.Equal(5m, (decimal)deposit.InventoryItem.DepositAmount);
                ClearDialogs();
                Run((ICommand)deposit.SaveInventoryItemCommand);
                Press(NextDialog(), DialogButtonType.Positive);
                var bank = ViewModelLocator.GetMilkBankStateManager(GlobalSettings.AppSettings.SelectedFamily.FamilyId);
                // The pumping is linked to its inventory item once the deposit is saved.
                Assert.True(WaitFor(() => saved.MilkBankInventoryItemId.HasValue), "the pumping was not deposited");
                // The bank's state is reloaded from the stores before the item is read.
                await bank.RefreshStateFromStores();
                Assert.Equal(5m, bank.GetInventoryItem(saved.MilkBankInventoryItemId.Value).DepositAmount);
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        /// <summary>
        /// Starts and stops the sleep with the panel's timer button, three seconds apart, and
        /// checks that the saved start and end are the moments of those taps.
        /// </summary>
        [Fact]
        public void ASleepTimedWithThePanelsButtonSavesItsRealStartAndEnd()
        {
            var activity = DemoApp.Start();
            try
            {
                var (vm, panel) = OpenPanel(activity, GlobalConstants.Pages.DailyActivity.SleepingPage);
                // The timestamps bracket the timer's taps, so each saved time must lie within a
                // second of them.
                var started = DateTime.Now;
                Tap(Descendants(panel).OfType<TimerButton>().Single(), 3);
                var ended = DateTime.Now;

                var saved = (Sleeping)Save(vm, "slept");
                Assert.InRange(saved.OccurredDate, started.AddSeconds(-1), started.AddSeconds(1));
                Assert.InRange(saved.EndedAt, ended.AddSeconds(-1), ended.AddSeconds(1));
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        /// <summary>
        /// A sleep from 20:00 to 23:00 yesterday lies outside today's range; the awake time before
        /// the sleep now timed must then be counted once, from midnight to its start.
        /// </summary>
        [Fact]
        public void TheGlanceCountsTheAwakeTimeBeforeASleepInProgressOnce()
        {
            var activity = SignUp();
            try
            {
                // The only sleep ended last night, before the glance's range (today); a new one is timed now.
                App.CommonBootStrapper.Container.Resolve<IChildActivityStore<Sleeping>>().SaveActivity(new Sleeping { ChildId = GlobalSettings.AppSettings.SelectedChild.ChildId, OccurredDate = DateTime.Today.AddHours(-4), EndedAt = DateTime.Today.AddHours(-1) });
                var (_, panel) = OpenPanel(activity, GlobalConstants.Pages.DailyActivity.SleepingPage);
                var started = DateTime.Now;
                // Started and left running, so the glance sees a sleep in progress.
                Tap(Descendants(panel).OfType<TimerButton>().Single());

                var glance = App.Locator.GlanceViewModel;
                // The settings and the refresh run on the main looper.
                Looper.MainLooper.Invoke(() =>
                {
                    GlobalSettings.AppSettings.ShowAwakeWindowDetailsInGlance = true;
                    glance.SelectedDateRange = DateRangeEnum.Today;
                    glance.RefreshGlanceItems();
                });
                Assert.True(WaitFor(() => glance.IsDataLoaded), "the glance did not load");
                var awake = glance.GlanceItems.OfType<SleepingGlanceItem>().Single().AwakeTotalLength;
                // For a sleep started at 10:00 the awake total is about ten hours, allowed two
                // seconds either way.
                Assert.InRange(awake, started - DateTime.Today - TimeSpan.FromSeconds(2), started - DateTime.Today + TimeSpan.FromSeconds(2));
            }
            finally
            {
                AndroidHost.Stop(activity);
            }
        }

        /// <summary>
        /// Adds an interruption to a running sleep and sets its end on the row, stops the sleep,
        /// and checks the saved interruption, the fresh entry the page offers next, and a past
        /// sleep entered through the pickers.
        /// </summary>
        [Fact]
        public void AWakeUpGivenItsEndOnItsRowSavesWithTheSleepAndThePageThenOffersAFreshEntryForAPastSleep()
        {
            var activity = DemoApp.Start();
            try
            {
                // Sleeping becomes the only favourite, so its running flag can be checked below.
                Looper.MainLooper.Invoke(() => GlobalSettings.AppSettings.FavoriteMenuItemParts = new List<MenuItemPart> { new MenuItemPart { MenuItemId = ValidMenuItems.Sleeping, Rank = 1 } });
                var (vm, panel) = OpenPanel(activity, GlobalConstants.Pages.DailyActivity.SleepingPage);
                var timer = Descendants(panel).OfType<TimerButton>().Single();
                Tap(timer);
                // A second of sleep before the interruption is added, so it begins after the sleep
                // started.
                Thread.Sleep(1000);
                var interruptions = Descendants(panel).OfType<SleepInterruptionPanel>().Single();
                Run(interruptions.AddCommand); // as the Add Interruption button runs it
                // The interruption's start, filled in by the add command.
                var began = ((Sleeping)vm.AddNewActivity).Interruptions.Single().Began.Value;
                // The row's end picker, set as the person picks a time.
                var end = Descendants(interruptions).OfType<TimePicker>().ElementAt(1);
                // One second after the interruption began, on the same day.
                Looper.MainLooper.Invoke(() => end.Time = began.TimeOfDay + TimeSpan.FromSeconds(1));
                // The sleep runs two more seconds before it is stopped.
                Thread.Sleep(2000);
                Tap(timer);

                var saved = (Sleeping)Save(vm, "woke");
                var interruption = saved.Interruptions.Single();
                Assert.Equal(began.AddSeconds(1), interruption.Ended);
                // The one-second interruption gives a total of one.
                Assert.Equal(1, saved.TotalInterruptionsInSeconds);

                // The page's next entry is a fresh one, also when opened again, and the Sleeping favourite is not marked running.
                Assert.True(WaitFor(() => (bool)(vm.AddNewActivity.Id != saved.Id)), "the page's next entry is the saved sleep");
                (vm, panel) = OpenPanel(activity, GlobalConstants.Pages.DailyActivity.SleepingPage);
                Sleeping fresh = vm.AddNewActivity;
                // A fresh entry carries no comment and no interruptions.
                Assert.True(fresh.Id != saved.Id && fresh.Comment == null && fresh.Interruptions.Count == 0, "the saved sleep is offered again");
                Assert.True(WaitFor(() => !App.Locator.Main.FavoriteMenuItems.Single(m => m.MenuItemId == ValidMenuItems.Sleeping).IsTimerRunning), "the Sleeping favourite is marked running");

                // A past sleep from two hours ago to one hour ago, through the pickers (kept on today's date, where a wake-up row puts its times).
                var start = DateTime.Today.AddMinutes(Math.Max(0, (int)DateTime.Now.TimeOfDay.TotalMinutes - 120));
                Looper.MainLooper.Invoke(() =>
                {
                    // The date picker is the first visible one, set to today's date.
                    Descendants(Descendants(panel).OfType<cDatePicker>().First(p => p.IsVisible)).OfType<DatePicker>().Single().Date = start.Date;
                    // The visible time pickers, taken as the start then the end.
                    var times = Descendants(panel).OfType<cTimePicker>().Where(p => p.IsVisible).Select(p => Descendants(p).OfType<TimePicker>().Single()).ToList();
                    times[0].Time = start.TimeOfDay;
                    times[1].Time = start.AddHours(1).TimeOfDay;
                });
                // Found again, as the panel is rebuilt for the new entry.
                interruptions = Descendants(panel).OfType<SleepInterruptionPanel>().Single();
                Run(interruptions.AddCommand);
                Looper.MainLooper.Invoke(() =>
                {
                    // The row's pickers: the interruption's start, then its end.
                    var row = Descendants(interruptions).OfType<TimePicker>().ToList();
                    row[0].Time = start.AddMinutes(20).TimeOfDay;
                    row[1].Time = start.AddMinutes(30).TimeOfDay;
                });
                var past = (Sleeping)Save(vm, "past");
                Assert.Equal((start, start.AddHours(1)), (past.OccurredDate, past.EndedAt));
                Assert.Equal((start.AddMinutes(20), start.AddMinutes(30)), (past.Interruptions.Single().Began, past.Interruptions.Single().Ended));
                // Both saved sleeps must be in the page's history, found by their comments.
                var stored = ((IEnumerable<dynamic>)vm.History).Select(h => (string)h.Activity.Comment).ToList();
                Assert.True(stored.Contains("woke") && stored.Contains("past"), "both sleeps are not stored: " + string.Join(",", stored));
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        /// <summary>
        /// Times the left side, then the right, once with breast feeding intervals off and once on;
        /// each side gets its own length and, with intervals, an interval as long as it ran.
        /// </summary>
        [Fact]
        public void BreastFeedingLeftThenPauseThenRightTimesEachSideAndIntervalByWhatItRan()
        {
            var activity = DemoApp.Start();
            try
            {
                foreach (var intervals in new[] { false, true })
                {
                    GlobalSettings.AppSettings.IsBreastFeedingIntervalEnabled = intervals;
                    var (vm, panel) = OpenPanel(activity, GlobalConstants.Pages.DailyActivity.BreastFeedingPage);
                    var timers = Descendants(panel).OfType<TimerButton>().ToList();
                    // Three seconds on the left side.
                    Tap(timers[0], 3);
                    // Starting the right side stops the left.
                    Tap(timers[1]);
                    // The right side's session must begin at zero, not carry over the left side's
                    // time.
                    Assert.True(timers[1].BP_Timer.CurrentSessionLength < TimeSpan.FromSeconds(1), "the right side starts with the left side's time");
                    Thread.Sleep(2000);
                    Tap(timers[1]);

                    var saved = (BreastFeeding)Save(vm, "fed " + intervals);
                    Assert.InRange(saved.LeftBreastSessionLengthInSeconds, 3, 4);
                    Assert.InRange(saved.RightBreastSessionLengthInSeconds, 2, 3);
                    if (intervals)
                    {
                        // Each side's interval, from start to stop, allowing a tenth of a second
                        // under and about a second over.
                        Assert.InRange((saved.Intervals.Single(i => i.BreastSide == BreastEnum.Left).Stopped.Value - saved.Intervals.Single(i => i.BreastSide == BreastEnum.Left).Started).TotalSeconds, 2.9, 4);
                        Assert.InRange((saved.Intervals.Single(i => i.BreastSide == BreastEnum.Right).Stopped.Value - saved.Intervals.Single(i => i.BreastSide == BreastEnum.Right).Started).TotalSeconds, 1.9, 3);
                    }
                }

                // A side started again an hour after it stopped opens a new interval and leaves the stopped one as it was.
                var (feeding, again) = OpenPanel(activity, GlobalConstants.Pages.DailyActivity.BreastFeedingPage);
                var left = Descendants(again).OfType<TimerButton>().First();
                // One second on the left, which gives this entry a single interval.
                Tap(left, 1);
                var first = ((BreastFeeding)feeding.AddNewActivity).Intervals.Single();
                // The interval is moved an hour back, as if the side had stopped an hour ago.
                Looper.MainLooper.Invoke(() => { first.Started = first.Started.AddHours(-1); first.Stopped = first.Stopped.Value.AddHours(-1); });
                var stopped = first.Stopped;
                // Restarting the side must open a second interval and leave the moved one
                // unchanged.
                Tap(left);
                Assert.Equal(2, ((BreastFeeding)feeding.AddNewActivity).Intervals.Count(i => i.BreastSide == BreastEnum.Left));
                Assert.Equal(stopped, first.Stopped);

                // The feed in progress is the child's breast feeding, not a diaper change.
                var helper = App.CommonBootStrapper.Container.Resolve<IAppDependencyHelper>();
                var childId = GlobalSettings.AppSettings.SelectedChild.ChildId;
                // The in-progress feed is found for breast feeding, and none for a diaper change
                // of the same child.
                Assert.True(WaitFor(() => helper.GetInProcessActivityIfExists(ValidMenuItems.BreastFeeding, Guid.Empty, childId) != null));
                Assert.Null(helper.GetInProcessActivityIfExists(ValidMenuItems.Diaper, Guid.Empty, childId));
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        /// <summary>
        /// Adds a bottle content row, picks a newly added Donor milk for it, and gives each row an
        /// amount; then a crying entry picks a newly added Overtired reason; each is saved under
        /// the name picked.
        /// </summary>
        [Fact]
        public void ABottlesPickedContentAndACryingReasonSaveAsTheItemsName()
        {
            var activity = DemoApp.Start();
            try
            {
                var (vm, panel) = OpenPanel(activity, GlobalConstants.Pages.DailyActivity.BottleFeedingPage);
                // A row of its own, as the panel's Add Contents button adds it; each row is given its amount.
                Run(Descendants(panel).OfType<BottleFeedingContentInputPanel>().Single().AddNewBottleFeedingContentCommand);
                var content = ((BottleFeeding)vm.AddNewActivity).ContentItems.Last();
                // The row's picker is created after the row, so the wait looks for the picker
                // bound to the new content.
                Assert.True(WaitFor(() => Descendants(panel).OfType<StringReferenceDataPicker>().Any(p => p.BindingContext == content)));
                Pick(activity, Descendants(panel).OfType<StringReferenceDataPicker>().Single(p => p.BindingContext == content), "Donor milk");
                // Every row, not only the new one, gets an amount of 4 before saving.
                Looper.MainLooper.Invoke(() => { foreach (var c in ((BottleFeeding)vm.AddNewActivity).ContentItems) c.Amount = 4m; });
                Assert.Equal("Donor milk", content.Contents);
                Assert.Contains("Donor milk", ((BottleFeeding)Save(vm, "bottle")).ContentItems.Select(c => c.Contents));

                (vm, panel) = OpenPanel(activity, GlobalConstants.Pages.DailyActivity.CryingPage);
                // The first reference data picker on the crying panel, for its reasons.
                Pick(activity, Descendants(panel).OfType<StringReferenceDataPicker>().First(), "Overtired");
                Assert.Equal(new[] { "Overtired" }, ((Crying)Save(vm, "cried")).PotentialReasons);
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        /// <summary>
        /// Taps the picker, adds an item of that name on the pick-list page (its add button and the
        /// add page's save), then picks it as a tap on its row does (and, on the many-items page, its
        /// done button).
        /// </summary>
        private static void Pick(MainActivity activity, StringReferenceDataPicker picker, string name)
        {
            // Opens the pick-list page from the picker.
            Run(picker.SelectItemCommand);
            var page = (StringReferenceDataPickerPageBase)AndroidHost.Settle(activity);
            Run(page.AddItemCommand);
            var add = AndroidHost.Settle(activity);
            // Types the new item's name into the add page's one entry.
            Looper.MainLooper.Invoke(() => Descendants(add).OfType<Entry>().Single().Text = name);
            Run((ICommand)((dynamic)add.BindingContext).SaveItemCommand);
            // Saving the new item must return to the same pick-list page.
            Assert.Same(page, AndroidHost.Settle(activity));
            // The new item's row, found by name.
            var item = page.AvailableItems.Single(i => i.Item.Name == name);
            // Selecting the row on the main looper, as a tap on it does.
            Looper.MainLooper.Invoke(() => Descendants(page).OfType<ListView>().Single().SelectedItem = item);
            // The many-items page ticks rows and needs its done command; a single-item page
            // returns on selection.
            if (page is MultipleStringReferenceDataPickerPage many)
            {
                // On failure, the message lists each row's name, with a plus for a ticked row and
                // an equals sign for the row selected above.
                Assert.True(WaitFor(() => page.AvailableItems.Any(i => i.Selected && i.Item.Name == name)), "not ticked: " + string.Join(",", page.AvailableItems.Select(i => i.Item.Name + (i.Selected ? "+" : "") + (ReferenceEquals(i, item) ? "=" : ""))));
                Run(many.SelectManyCommand);
            }
            // Either way, the pick ends back on the activity page.
            Assert.IsAssignableFrom<ActivityMaintenancePage>(AndroidHost.Settle(activity));
        }

        /// <summary>
        /// Opens the activity page from the menu and returns its view model with the panel shown
        /// for new entries.
        /// </summary>
        private static (dynamic vm, View panel) OpenPanel(MainActivity activity, string key)
        {
            var page = (ActivityMaintenancePage)DemoApp.OpenMenuItem(activity, key);
            return (page.BindingContext, page.ActivityPanelContent);
        }

        /// <summary>Saves the new entry as the add tab's save button does and returns it as stored.</summary>
        private static object Save(dynamic vm, string comment)
        {
            // The count before saving; the wait below needs it to rise by exactly one.
            var count = Count(vm);
            vm.AddNewActivity.Comment = comment;
            Run((ICommand)vm.SaveNewActivityCommand);
            Assert.True(WaitFor(() => Count(vm) == count + 1), comment + " was not saved");
            Assert.True(WaitFor(() => ((IEnumerable<dynamic>)vm.History).Any(h => (string)h.Activity.Comment == comment)), comment + " is not in the history");
            // The stored activity is the first history entry with this comment, so each save in a
            // fact uses its own comment.
            return ((IEnumerable<dynamic>)vm.History).First(h => (string)h.Activity.Comment == comment).Activity;
        }



        /// <summary>Taps the timer's button, then (when given) lets it run that many seconds and taps it again.</summary>
        private static void Tap(TimerButton timer, int seconds = 0)
        {
            // The timer's content is the button a person taps.
            Tap((Button)timer.Content);
            if (seconds == 0)
                return;
            // Real time passes between the two taps, so the recorded length can run a little over.
            Thread.Sleep(seconds * 1000);
            Tap((Button)timer.Content);
        }

        private static void Tap(Button button)
        {
            // Clicked on the main looper, then waits up to five seconds for the looper to go idle
            // so the click's effects are done.
            Looper.MainLooper.Invoke(() => button.SendClicked());
            Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(5));
        }

    }
}
