/*
 * Runs the Android app through the entry points Android itself uses and checks what ends up on the
 * device side. The file store and marketplace come from an AndroidBootStrapper container,
 * notification scheduling comes from a booted app, and notification taps and invite links arrive
 * as a MainActivity created with an intent. Every test first calls AndroidHost.UseFreshHome, so
 * files, alarms, notifications and purchases left by an earlier test cannot affect it. The
 * collection attribute keeps these tests from running in parallel with others that share the host.
 * Assertions read the files under HostDevice.Home, the posted notifications and the shown dialogs,
 * not the services' own state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.BillingClient.Api;
using Android.Content;
using Android.OS;
using DalbeTro.Android;
using DalbeTro.Android.Models;
using DalbeTro.Android.Services;
using DalbeTro.Android.Services.Android;
using FenraVel.Contracts.Services.Notification;
using FenraVel.ViewModels;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Services.DeepLinking;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Marketplace;
using FenraVel.Models.DeviceNotification;
using Xunit;

namespace DalbeTro.Tests.Android
{
    /// <summary>
    /// The Android head on the stand-in host: the app started the way Android starts it (MainActivity),
    /// each run in its own $DALBETRO_HOME.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class AndroidHeadTests
    {
        [Fact]
        public void FileStoreSavesAndReloadsARecord()
        {
            // The fresh home comes before the bootstrapper, so the file store writes under a new
            // directory and the path check below cannot be satisfied by a file an earlier test
            // left.
            AndroidHost.UseFreshHome();
            // The bootstrapper is built directly and no activity is created in this test; the
            // lambda only reads MainActivity.Current when something asks for it.
            var bootStrapper = new AndroidBootStrapper(Application.Context, () => MainActivity.Current);
            var fileStore = bootStrapper.Container.Resolve<IFileStore>();
            var runAt = new DateTime(2026, 3, 1, 7, 30, 0, DateTimeKind.Local);
            var record = new ScheduledNotification
            {
                Id = Guid.NewGuid(),
                RunAt = runAt,
                Caption = "Feeding",
                Key = "reminder-1",
                RequestCode = 101,
                Data = new DeviceNotificationData { Key = "reminder-1", NotificationType = DeviceNotificationTypeEnum.EventReminder }
            };

            // The key is relative and uses a subfolder; the File.Exists check below shows where it
            // lands on disk.
            fileStore.SaveObject("Notifications/reminder-1.json", record);
            var reloaded = fileStore.LoadObject<ScheduledNotification>("Notifications/reminder-1.json");

            // The key "Notifications/reminder-1.json" maps to
            // HostDevice.Home/files/Notifications/reminder-1.json, so saving also creates the
            // Notifications folder.
            Assert.True(File.Exists(Path.Combine(HostDevice.Home, "files", "Notifications", "reminder-1.json")));
            Assert.Equal(record.Id, reloaded.Id);
            // DateTime equality compares ticks and ignores Kind, so this checks that the clock
            // time survives the round trip, not the kind.
            Assert.Equal(runAt, reloaded.RunAt);
            Assert.Equal("Feeding", reloaded.Caption);
            Assert.Equal(DeviceNotificationTypeEnum.EventReminder, reloaded.Data.NotificationType);
            // A key that was never saved loads as null instead of throwing.
            Assert.Null(fileStore.LoadObject<ScheduledNotification>("Notifications/missing.json"));
        }

        [Fact]
        public async Task ScheduledReminderIsPostedWhenItsAlarmIsDelivered()
        {
            AndroidHost.UseFreshHome();
            // Unlike the file store test, this one boots the whole app, so the container behind
            // ViewModelLocator is filled before anything is resolved from it.
            await AndroidHost.BootAsync();
            var notifications = ViewModelLocator.ContainerLocator.Container.Resolve<IDeviceNotificationService>();
            var data = new DeviceNotificationData { Key = "reminder-pump", NotificationType = DeviceNotificationTypeEnum.PumpingStopTimer };

            await notifications.ScheduleNotificationAsync(DateTime.Now.AddMinutes(5), "Pumping", "Time to stop pumping", data);
            // With no time given, nothing is delivered because the alarm is five minutes away; the
            // return value is the count of alarms delivered.
            Assert.Equal(0, await HostDevice.AlarmManager.DeliverDueAlarmsAsync());

            // A delivery time six minutes ahead makes the five-minute alarm due, so exactly one is
            // delivered.
            Assert.Equal(1, await HostDevice.AlarmManager.DeliverDueAlarmsAsync(DateTimeOffset.Now.AddMinutes(6)));
            // Single finds the notification by title and also fails if the alarm was posted twice.
            var posted = HostDevice.NotificationManager.GetActiveNotifications()
                                   .Select(n => n.Notification)
                                   .Single(n => n.Extras.GetString(Notification.ExtraTitle) == "Pumping");
            Assert.Equal("Time to stop pumping", posted.Extras.GetString(Notification.ExtraText));
            // A PumpingStopTimer notification is posted on its own channel, not a generic one.
            Assert.Equal("PumpingStopReminderNotificationChannelId", posted.ChannelId);
        }

        [Fact]
        public async Task TappingAReminderOpensTheAppShowingIt()
        {
            AndroidHost.UseFreshHome();
            await AndroidHost.BootAsync();
            var notifications = ViewModelLocator.ContainerLocator.Container.Resolve<IDeviceNotificationService>();
            var data = new DeviceNotificationData { Key = "reminder-bottle", NotificationType = DeviceNotificationTypeEnum.PumpingStopTimer };
            // The time is one minute in the past, so the first delivery call below, given no time,
            // posts it at once.
            await notifications.ScheduleNotificationAsync(DateTime.Now.AddMinutes(-1), "Bottle", "Time for a bottle", data);
            await HostDevice.AlarmManager.DeliverDueAlarmsAsync();
            var posted = HostDevice.NotificationManager.GetActiveNotifications()
                                   .Select(n => n.Notification)
                                   .Single(n => n.Extras.GetString(Notification.ExtraTitle) == "Bottle");

            // Android starts the activity with the notification's intent.
            var activity = new MainActivity { Intent = posted.ContentIntent.Intent };
            // A null bundle means a cold start; the posted notification's content intent carries
            // what MainActivity needs to show this reminder.
            activity.PerformCreate(null);
            // The dialog is shown from work queued on the main looper, so the assertions wait up
            // to 30 seconds for that queue to drain.
            Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(30));

            // Last takes the most recent dialog in case earlier ones were shown during start-up.
            var dialog = HostDevice.ShownDialogs.OfType<AndroidX.AppCompat.App.AlertDialog>().Last();
            Assert.Equal("Bottle", dialog.Title);
            Assert.Equal("Time for a bottle", dialog.Message);
            // Releases the activity before another test creates its own.
            activity.PerformDestroy();
        }

        [Fact]
        public async Task AnInviteLinkOpensTheAppWithTheInvite()
        {
            AndroidHost.UseFreshHome();
            // This first activity only starts the app, so that App.CommonBootStrapper holds the
            // deep-linking service; it is destroyed before the invitee's start.
            var inviter = new MainActivity();
            inviter.PerformCreate(null);
            var deepLinks = App.CommonBootStrapper.Container.Resolve<IDeepLinkingService>();
            var invite = new LinkInvite { OwnerOfFamily = "Dana", InviteeName = "Grandma", InviteCode = "K7Q2" };
            // The invite goes in under the "Invite" key; the returned link string is what the
            // invitee's VIEW intent carries back in.
            var link = await deepLinks.CreateDeepLink(new Dictionary<string, object> { { "Invite", invite } });
            inviter.PerformDestroy();

            // Android starts the activity with the link the invitee tapped.
            var activity = new MainActivity { Intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(link)) };
            // A cold start with ACTION_VIEW and the link as data is where MainActivity reads the
            // invite and places it on the locator.
            activity.PerformCreate(null);

            // The owner and the code both survive the trip through the link.
            Assert.Equal("Dana", App.Locator.LinkInvite.OwnerOfFamily);
            Assert.Equal("K7Q2", App.Locator.LinkInvite.InviteCode);
            // The main view model keeps an invite through the shared locator; the pages read it here.
            Assert.Same(App.Locator.LinkInvite, ((ViewModelLocator)App.Locator).LinkInvite);
            // Releases the invitee's activity at the end of the test.
            activity.PerformDestroy();
        }

        [Fact]
        public async Task MarketplaceReportsOnlyTheStorePurchasesATestMade()
        {
            // The empty-purchases check below relies on the fresh home starting with no store
            // purchases.
            AndroidHost.UseFreshHome();
            // As MainActivity does before it configures the container.
            Xamarin.Forms.Forms.Init(Application.Context, null);
            // Built by hand, so ConfigureContainerForApp must run before the marketplace service
            // is resolved.
            var bootStrapper = new AndroidBootStrapper(Application.Context, () => MainActivity.Current);
            bootStrapper.ConfigureContainerForApp(new DeviceInfoService(Application.Context, () => MainActivity.Current));
            var marketplace = bootStrapper.Container.Resolve<IMarketplaceService>();

            Assert.Empty(await marketplace.GetAppStorePurchases());

            // "pro" maps to a purchase level; "not-a-product" maps to none and is dropped, so
            // Single below proves only the known product is reported.
            PlayStore.AddPurchase("pro");
            PlayStore.AddPurchase("not-a-product");
            var purchases = await marketplace.GetAppStorePurchases();

            var purchase = Assert.Single(purchases);
            // The "pro" product is reported as IAPPro, and its Sku keeps the store's string.
            Assert.Equal(AppPurchaseLevelEnum.IAPPro, purchase.PurchaseLevel);
            Assert.Equal("pro", purchase.Sku);
        }
    }
}
