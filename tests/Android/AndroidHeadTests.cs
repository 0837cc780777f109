using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.BillingClient.Api;
using Android.Content;
using Android.OS;
using DalbeTro.Android;
using DalbeTro.Android.Models;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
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
            AndroidHost.UseFreshHome();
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

            fileStore.SaveObject("Notifications/reminder-1.json", record);
            var reloaded = fileStore.LoadObject<ScheduledNotification>("Notifications/reminder-1.json");

            Assert.True(File.Exists(Path.Combine(HostDevice.Home, "files", "Notifications", "reminder-1.json")));
            Assert.Equal(record.Id, reloaded.Id);
            Assert.Equal(runAt, reloaded.RunAt);
            Assert.Equal("Feeding", reloaded.Caption);
            Assert.Equal(DeviceNotificationTypeEnum.EventReminder, reloaded.Data.NotificationType);
            Assert.Null(fileStore.LoadObject<ScheduledNotification>("Notifications/missing.json"));
        }

        [Fact]
        public async Task ScheduledReminderIsPostedWhenItsAlarmIsDelivered()
        {
            var activity = AndroidHost.StartApp();
            var data = new DeviceNotificationData { Key = "reminder-feed", NotificationType = DeviceNotificationTypeEnum.PumpingStopTimer };

            await GlobalServices.DeviceNotificationService.ScheduleNotificationAsync(DateTime.Now.AddMinutes(5), "Pumping", "Time to stop pumping", data);
            Assert.Equal(0, await HostDevice.AlarmManager.DeliverDueAlarmsAsync());

            Assert.Equal(1, await HostDevice.AlarmManager.DeliverDueAlarmsAsync(DateTimeOffset.Now.AddMinutes(6)));
            var posted = HostDevice.NotificationManager.GetActiveNotifications()
                                   .Select(n => n.Notification)
                                   .Single(n => n.Extras.GetString(Notification.ExtraTitle) == "Pumping");
            Assert.Equal("Time to stop pumping", posted.Extras.GetString(Notification.ExtraText));
            Assert.Equal("PumpingStopReminderNotificationChannelId", posted.ChannelId);
            AndroidHost.Stop(activity);
        }

        [Fact]
        public async Task MarketplaceReportsOnlyTheStorePurchasesATestMade()
        {
            var activity = AndroidHost.StartApp();
            var service = GlobalServices.MarketplaceService;

            Assert.Empty(await service.GetAppStorePurchases());

            PlayStore.AddPurchase("pro");
            PlayStore.AddPurchase("not-a-product");
            var purchases = await service.GetAppStorePurchases();

            var purchase = Assert.Single(purchases);
            Assert.Equal(AppPurchaseLevelEnum.IAPPro, purchase.PurchaseLevel);
            Assert.Equal("pro", purchase.Sku);
            AndroidHost.Stop(activity);
        }
    }
}
