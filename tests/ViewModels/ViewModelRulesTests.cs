/*
 * Checks view-model rules by starting the demo app, driving the view models the app's locator
 * hands out, answering the dialogs they raise and reading back counts, intervals and lock flags.
 * Each test starts through StartDemo and ends by stopping its activity. The tests share
 * App.Locator and GlobalSettings, and the collection attribute keeps them from running at the same
 * time as other tests in that collection. Saves and interval edits may finish after a command
 * returns, so results are polled with WaitFor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.Content;
using Android.OS;
using DalbeTro.Android;
using DalbeTro.Tests.Android;
using DalbeTro.Tests.Pages;
using FenraVel.Common.PCL.ViewModels.DailyActivity.Parts;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.ViewModels.Base.Interfaces;
using Xamarin.Forms;
using Xunit;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using static DalbeTro.Tests.Android.AndroidHost;

namespace DalbeTro.Tests.ViewModels
{
    /// <summary>
    /// The view-model rules the jobs rest on, through the locator the app builds: the app is started
    /// as Android starts it and set up through its own demo (Try Demo), which gives it a family and
    /// a child.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class ViewModelRulesTests
    {
        /// <summary>
        /// Dialogs are cleared after start-up so that the dialogs checked later come from the
        /// test's own steps.
        /// </summary>
        private static MainActivity StartDemo()
        {
            var activity = DemoApp.Start();
            ClearDialogs();
            return activity;
        }

        /// <summary>
        /// Polls up to 100 times: each pass calls WaitIdle on the main looper with a 5-second
        /// limit, checks the condition, then sleeps 100 ms. It returns false only after the last
        /// miss, so a test fails through its own assert message rather than hanging.
        /// </summary>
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

        /// <summary>Runs the command on the main thread, as a tap does, and waits there until it yields.</summary>

        [Fact]
        public async Task AnActivityIsRefusedWithoutItsRequiredFieldAndSavedWithIt()
        {
            var activity = StartDemo();
            // Each case: what makes the new entry invalid, what makes it valid, and the refusal shown.
            var cases = new List<(string key, Action<dynamic> spoil, Action<dynamic> fill, string refusal)>
            {
                (GlobalConstants.Pages.DailyActivity.DiaperChangePage, a => { }, a => a.Type = DiaperChangeTypeEnum.Wet,
                    FenraVel.Resx.DailyActivity.DiaperChange.Locale_DiaperChange.Notification_TypeRequired_Message),
                // A sleep that ends when it starts (times as the pickers give them, in whole minutes; an hour
                // ago, so no prompt for a time in the past or the future comes first).
                (GlobalConstants.Pages.DailyActivity.SleepingPage, a => { a.OccurredDate = DateTime.Today.AddMinutes((int)(DateTime.Now - DateTime.Today).TotalMinutes - 60); a.EndedAt = a.OccurredDate; }, a => a.EndedAt = ((DateTime)a.OccurredDate).AddMinutes(30),
                    FenraVel.Resx.DailyActivity.Sleeping.Locale_Sleeping.Notification_NoEndTime_Message),
            };

            // For the sleep case, at 14:37:45 the elapsed minutes are (int)877.75 = 877, less 60
            // gives 817, so the start is 13:37. The end is the same time, which is refused, and
            // the fill moves the end to 14:07.
            foreach (var (key, spoil, fill, refusal) in cases)
            {
                // The page opens from its menu item as a tap opens it, with a new entry to fill.
                var vm = (IActivityViewModel)DemoApp.OpenMenuItem(activity, key).BindingContext;
                dynamic dynamicVm = vm;
                // The count taken first lets the refusal be checked as saving nothing and the fill
                // as saving exactly one entry.
                var countBefore = await vm.GetActivityCount();

                // The diaper case spoils nothing; the fresh entry has no type, and that alone
                // makes it invalid.
                spoil(dynamicVm.AddNewActivity);
                Run((ICommand)dynamicVm.SaveNewActivityCommand);
                var dialog = NextDialog();
                Assert.NotNull(dialog);
                Assert.Equal(refusal, ((AlertDialog)dialog).Message);
                Press(dialog, DialogButtonType.Positive);
                // An unchanged count shows the refused save wrote nothing.
                Assert.Equal(countBefore, await vm.GetActivityCount());

                fill(dynamicVm.AddNewActivity);
                Run((ICommand)dynamicVm.SaveNewActivityCommand);
                // The second save goes to the same entry the refusal left open.
                Assert.True(await WaitFor(async () => await vm.GetActivityCount() == countBefore + 1), vm.GetType().Name + ": the entry was not saved");
            }

            DemoApp.Stop(activity);
        }

        [Fact]
        public async Task BreastFeedingIntervalsSplitAndMergeAndRefuseTimesThatDoNotFit()
        {
            var activity = StartDemo();
            var start = DateTime.Today.AddHours(8);
            var session = new BreastFeeding();
            // Left 8:00–8:20 (20 min), Right 8:21–8:31 (10 min), Left 8:32–8:37 (5 min).
            session.Intervals.Add(new BreastFeedingInterval { Id = Guid.NewGuid(), BreastSide = BreastEnum.Left, Started = start, Stopped = start.AddMinutes(20) });
            session.Intervals.Add(new BreastFeedingInterval { Id = Guid.NewGuid(), BreastSide = BreastEnum.Right, Started = start.AddMinutes(21), Stopped = start.AddMinutes(31) });
            session.Intervals.Add(new BreastFeedingInterval { Id = Guid.NewGuid(), BreastSide = BreastEnum.Left, Started = start.AddMinutes(32), Stopped = start.AddMinutes(37) });

            // As the breast-feeding panel opens the interval editor.
            var editor = new EditBreastFeedingIntervalsViewModel(App.Locator.BreastFeedingViewModel, App.Locator.ReferenceDataViewModels.BreastFeedingStopReasons);
            editor.PrepData(session);
            Assert.Equal(start, editor.StartTime);
            // The editor's span runs from the first start to the last stop, 8:37.
            Assert.Equal(start.AddMinutes(37), editor.EndTime);

            // A split must leave both parts some length.
            var split = editor.CreateSplitIntervalViewModel(editor.Intervals[0]);
            // On the 20-minute interval, 0 leaves the first part empty, 20 leaves the second part
            // empty and 25 is longer than the interval. Each is refused with a dialog and produces
            // no intervals.
            foreach (var minutes in new[] { 0, 20, 25 })
            {
                split.AmountToSplitInMinutes = minutes;
                Run(split.SplitAmountNextStepCommand);
                Press(NextDialog(), DialogButtonType.Positive);
                Assert.Empty(split.Intervals);
            }

            split.AmountToSplitInMinutes = 12;
            Run(split.SplitAmountNextStepCommand);
            Run(split.SplitIntervalCommand);
            Assert.True(await WaitFor(() => Task.FromResult(editor.Intervals.Count == 4)));
            // Splitting 12 minutes off the 20 leaves 8 in front and puts the 12-minute part
            // second.
            Assert.Equal(new[] { 8, 12, 10, 5 }, editor.Intervals.Select(i => (int)i.Length.TotalMinutes));
            // The split-off part starts one second after the first part stops.
            Assert.Equal(editor.Intervals[0].Stopped.AddSeconds(1), editor.Intervals[1].Started);

            // The split-off part is merged back into the first one, after confirmation.
            var merge = editor.CreateMergeIntervalViewModel(editor.Intervals[0]);
            // Only the 12- and 5-minute Left intervals are offered; the 10-minute Right one is
            // not.
            Assert.Equal(new[] { 12, 5 }, merge.AvailableIntervals.Select(i => (int)i.Length.TotalMinutes));
            merge.SelectedInterval = merge.AvailableIntervals[0];
            Run(merge.MergeIntervalsCommand);
            Press(NextDialog(), DialogButtonType.Positive);
            Assert.True(await WaitFor(() => Task.FromResult(editor.Intervals.Count == 3)));
            // Merging the 12 back restores the first interval's 20 minutes.
            Assert.Equal(new[] { 20, 10, 5 }, editor.Intervals.Select(i => (int)i.Length.TotalMinutes));

            // SaveIntervals runs on the main thread and writes the edited intervals back into the
            // session.
            Device.InvokeOnMainThreadAsync(editor.SaveIntervals).Wait();
            Assert.Equal(3, session.Intervals.Count);
            // Left totals 20 + 5 = 25 minutes, or 1500 seconds; Right is 10 minutes, or 600
            // seconds.
            Assert.Equal(25 * 60, session.LeftBreastSessionLengthInSeconds);
            Assert.Equal(10 * 60, session.RightBreastSessionLengthInSeconds);
            Assert.Equal(start.AddMinutes(37), session.EndedAt);

            DemoApp.Stop(activity);
        }

        [Fact]
        public void APurchaseLevelUnlocksOnlyTheMenuItemsOfItsAddOns()
        {
            var activity = StartDemo();
            var items = App.Locator.GetAllAvailableMenuItems().ToList();
            // Single throws if a menu item is missing or listed twice, so a lost item fails the
            // test.
            bool Locked(ValidMenuItems id) => items.Single(i => i.MenuItemId == id).ShowUpgradeLock;
            var features = GlobalSettings.AddOnFeatures;

            features.EffectivePurchaseLevel = AppPurchaseLevelEnum.Free;
            // Locks are recomputed on the same list after each level change; setting the level
            // alone is not what the asserts read.
            App.Locator.Main.UpdateMenuItemLockStatus(items);
            Assert.True(Locked(ValidMenuItems.Illness));
            Assert.True(Locked(ValidMenuItems.BathTime));
            Assert.True(Locked(ValidMenuItems.MilkBank));
            Assert.False(Locked(ValidMenuItems.BottleFeeding));

            // Adding the Health flag unlocks Illness and Supplement while BathTime and MilkBank
            // stay locked.
            features.EffectivePurchaseLevel = AppPurchaseLevelEnum.Free | AppPurchaseLevelEnum.Health;
            App.Locator.Main.UpdateMenuItemLockStatus(items);
            Assert.False(Locked(ValidMenuItems.Illness));
            Assert.False(Locked(ValidMenuItems.Supplement));
            Assert.True(Locked(ValidMenuItems.BathTime));
            Assert.True(Locked(ValidMenuItems.MilkBank));

            // IAPPro on its own, without Free, leaves no item in the list locked.
            features.EffectivePurchaseLevel = AppPurchaseLevelEnum.IAPPro;
            App.Locator.Main.UpdateMenuItemLockStatus(items);
            Assert.DoesNotContain(items, i => i.ShowUpgradeLock);

            DemoApp.Stop(activity);
        }
    }
}
