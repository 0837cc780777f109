using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using DalbeTro.Android;
using Android.OS;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Controls.DaysOfWeekPicker;
using DalbeTro.Tests.Android;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Event.Components;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.Common.PCL.ViewModels.Events;
using FenraVel.Common.Services;
using FenraVel.Models.Enums.Event;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Settings.StartUp;
using Xamarin.Forms;
using Xunit;
using ValidMenuItems = FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems;
using static DalbeTro.Tests.Android.AndroidHost;

namespace DalbeTro.Tests.Pages
{
    /// <summary>
    /// Event reminders as a signed-up user sets them (Manage events -> Add, details -> Edit / Edit
    /// reminder), with their alarms fired by the host. The demo never schedules reminders.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class EventReminderTests
    {
        [Fact]
        public void EditingAnEventKeepsItsOneReminderWhichFiresBeforeTheNewTime()
        {
            var activity = SignIn(newAccount: true);
            try
            {
                var first = DateTime.Now.AddHours(2);
                first = first.Date.AddHours(first.Hour).AddMinutes(first.Minute);
                var second = first.AddHours(1);

                // A daily Bottle Feeding event, its time and days set on the page.
                var page = AddEvent(activity, vm => vm.Event.CustomLabel = "Bottle");
                Tap(() =>
                {
                    Descendants(page).OfType<cTimePicker>().First().TimeSpan = first.TimeOfDay;
                    Descendants(page).OfType<DaysOfWeekPicker>().First().BP_DaysOfWeek = first.DayOfWeek.ToDaysOfWeek() | second.DayOfWeek.ToDaysOfWeek();
                });
                Save(activity, (AddEditEventViewModel)page.BindingContext);
                var details = OpenDetails(activity);

                // Details -> Edit: a new label and time.
                Tap(() => details.EditEventCommand.Execute(null));
                var editPage = AndroidHost.Settle(activity);
                var edit = Assert.IsType<AddEditEventViewModel>(editPage.BindingContext);
                Tap(() =>
                {
                    edit.Event.CustomLabel = "Evening bottle";
                    Descendants(editPage).OfType<cTimePicker>().First().TimeSpan = second.TimeOfDay;
                });
                Save(activity, edit);

                var reminders = Reminders(details.Event.Id);
                Assert.Single(reminders);
                Assert.Equal(ReminderInterval.MinPrior10, reminders[0].FirstReminderInterval);
                // Nothing is left at the old time; the first alert fires ten minutes before the new one.
                var alert = new DateTimeOffset(second.AddMinutes(-10));
                Assert.True(WaitFor(() => Alarms(details.Event.Id).Any(a => a.TriggerAt == alert)), "no alarm at the new time");
                Assert.Equal(1, Deliver(details.Event.Id, alert));
            }
            finally
            {
                AndroidHost.Stop(activity);
            }
        }

        [Fact]
        public void AReminderSwitchedOnLaterOnAnotherPhoneSetsItsAlarms()
        {
            var at = DateTime.Now.AddHours(2);
            at = at.Date.AddHours(at.Hour).AddMinutes(at.Minute);
            var activity = SignIn(newAccount: true);
            Guid eventId;
            try
            {
                var page = AddEvent(activity, vm => vm.Event.DailyOccurAtTimeOfDay = at.TimeOfDay);
                Save(activity, (AddEditEventViewModel)page.BindingContext);
                eventId = OpenDetails(activity).Event.Id;
                Assert.True(WaitFor(() => Directory.GetFiles(Path.Combine(HostDevice.Home, "cloud"), "*.json")
                    .Any(f => File.ReadAllText(f).Contains(eventId.ToString()))), "the event did not reach the cloud");
            }
            finally
            {
                AndroidHost.Stop(activity);
            }

            // Another phone, with the same cloud service but neither the first phone's files nor its
            // alarms: the account signs in and the event syncs; its reminder is kept per phone.
            var cloud = Path.Combine(HostDevice.Home, "cloud");
            AndroidHost.UseFreshHome();
            var sameCloud = Directory.CreateDirectory(Path.Combine(HostDevice.Home, "cloud")).FullName;
            foreach (var file in Directory.GetFiles(cloud))
                File.Copy(file, Path.Combine(sameCloud, Path.GetFileName(file)));
            foreach (var alarm in HostDevice.AlarmManager.Alarms)
                HostDevice.AlarmManager.Cancel(alarm.Operation);
            activity = SignIn(newAccount: false);
            try
            {
                var events = ViewModelLocator.ContainerLocator.Container.Resolve<IEventStore>();
                Assert.True(WaitFor(() => events.GetAllEventsAsync().Result.Any(e => e.Id == eventId)), "the event did not sync");
                Assert.Empty(Reminders(eventId));

                // Details -> Edit reminder -> on, 20 minutes before -> Save.
                var details = OpenDetails(activity);
                Tap(() => details.EditReminderCommand.Execute(null));
                var editor = Assert.IsType<EditReminderViewModel>(AndroidHost.Settle(activity).BindingContext);
                Tap(() =>
                {
                    editor.Reminder.IsActive = true;
                    editor.Reminder.FirstReminderInterval = ReminderInterval.MinPrior20;
                });
                Tap(() => editor.SaveCommand.Execute(null));
                AndroidHost.Settle(activity);

                Assert.True(WaitFor(() => Alarms(eventId).Any()), "no alarm was set");
                Assert.Equal(1, Deliver(eventId, new DateTimeOffset(at.AddMinutes(-20))));
            }
            finally
            {
                AndroidHost.Stop(activity);
            }
        }

        /// <summary>
        /// The start flow, as StartTests taps it: Google sign-in, then for a new account the account
        /// and the first child.
        /// </summary>
        private static MainActivity SignIn(bool newAccount)
        {
            var account = Environment.GetEnvironmentVariable("DALBETRO_ACCOUNT");
            Environment.SetEnvironmentVariable("DALBETRO_ACCOUNT", "ann.lee@example.com");
            try
            {
                var activity = AndroidHost.StartApp(freshHome: newAccount);
                AndroidHost.Settle(activity);
                // Dialogs an earlier run left on the host are not this phone's.
                ClearDialogs();
                Tap(() => App.Locator.StartViewModel.SelectSignInMethodCommand.Execute(null));
                AndroidHost.Settle(activity);
                Tap(() => App.Locator.SelectSignInMethodViewModel.AuthenticateUser(AuthProviderTypeEnum.Google));
                if (newAccount)
                {
                    var register = Assert.IsType<RegisterAccountViewModel>(AndroidHost.Settle(activity).BindingContext);
                    Tap(() => register.RegisterAccountCommand.Execute(null));
                    var child = Assert.IsType<CreateChildViewModel>(AndroidHost.Settle(activity).BindingContext);
                    Tap(() => { child.ChildAccount.Name = "Baby"; child.AllDoneCommand.Execute(null); });
                    Answer(DialogButtonType.Negative);
                    // The next start finds the profile and lands on MainPage.
                    AndroidHost.Settle(activity);
                    AndroidHost.Stop(activity);
                    AndroidHost.NewProcess();
                    activity = AndroidHost.StartApp(freshHome: false);
                }
                else
                {
                    // "An account already exists for this sign-in. Your existing activities will be loaded."
                    Answer(DialogButtonType.Positive);
                    ClearDialogs();
                }
                // Loading an existing account's records may keep the start on its blank page a while.
                Assert.True(WaitFor(() => AndroidHost.Settle(activity) is MainPage), "MainPage did not open");
                return activity;
            }
            finally
            {
                Environment.SetEnvironmentVariable("DALBETRO_ACCOUNT", account);
            }
        }

        /// <summary>Manage events -> Add: a daily Bottle Feeding event on AddEditEventPage.</summary>
        internal static Page AddEvent(MainActivity activity, Action<AddEditEventViewModel> fill)
        {
            var manage = DemoApp.OpenMenuItem(activity, GlobalConstants.Pages.Events.ManageEventsPage);
            Tap(() => ((System.Windows.Input.ICommand)((DalbeTro.Pages.Event.ManageEventsPage)manage).AddNewEventCommand).Execute(null));
            var page = Assert.IsType<DalbeTro.Pages.Event.AddEditEventPage>(AndroidHost.Settle(activity));
            var vm = (AddEditEventViewModel)page.BindingContext;
            Tap(() =>
            {
                vm.SelectedMenuItem = vm.AvailableMenuItems.Single(m => m.MenuItemId == ValidMenuItems.BottleFeeding);
                vm.Event.Type = EventType.Daily;
                fill(vm);
            });
            return page;
        }

        /// <summary>Save on the event page; a new event's reminder prompt is answered No.</summary>
        internal static void Save(MainActivity activity, AddEditEventViewModel vm)
        {
            var isNew = vm.IsNewEvent && vm.Reminder.IsActive;
            Tap(() => vm.SaveCommand.Execute(true));
            if (isNew)
                Answer(DialogButtonType.Negative);
            AndroidHost.Settle(activity);
        }

        /// <summary>The event just saved, opened from the Manage events list.</summary>
        private static EventDetailsViewModel OpenDetails(MainActivity activity)
        {
            var manage = App.Locator.ManageEventsViewModel;
            Assert.True(WaitFor(() => !manage.IsBusy && manage.EventsForDisplay.Count == 1), "the event is not listed");
            Tap(() => manage.ViewEventDetails(manage.EventsForDisplay[0]));
            return Assert.IsType<EventDetailsViewModel>(AndroidHost.Settle(activity).BindingContext);
        }

        private static List<FenraVel.Models.Event.Reminder> Reminders(Guid eventId)
        {
            var store = ViewModelLocator.ContainerLocator.Container.Resolve<IReminderStore>();
            return store.LoadAllAsync().Result.ToEnumerable().Where(r => r.EventId == eventId).ToList();
        }

        /// <summary>The alarms set for the event's reminders (their keys start with the event's prefix).</summary>
        private static List<AlarmManager.Alarm> Alarms(Guid eventId) =>
            HostDevice.AlarmManager.Alarms.Where(a => (a.Operation.Intent.GetStringExtra("NotificationKey") ?? "")
                .StartsWith(ReminderToNotification.GenerateNotificationIdPrefix(eventId))).ToList();

        /// <summary>
        /// Fires the event's alarms due at the time, each posting its reminder; returns how many fired.
        /// The app's other alarms (marketing prompts) are not under test: they are canceled first.
        /// </summary>
        private static int Deliver(Guid eventId, DateTimeOffset at)
        {
            foreach (var other in HostDevice.AlarmManager.Alarms.Except(Alarms(eventId)))
                HostDevice.AlarmManager.Cancel(other.Operation);
            var posted = HostDevice.NotificationManager.GetActiveNotifications().Count();
            var fired = HostDevice.AlarmManager.DeliverDueAlarmsAsync(at.AddSeconds(1)).Result;
            Assert.Equal(posted + fired, HostDevice.NotificationManager.GetActiveNotifications().Count());
            return fired;
        }


    }
}
