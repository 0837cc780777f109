using System;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Settings.StartUp;
using FenraVel.Common.Services;
using System.Linq;
using FenraVel.Models.Event;
using FenraVel.Common.PCL.ViewModels.Messages;
using GalaSoft.MvvmLight.Messaging;

namespace DalbeTro.Android.Services
{
    /// <summary>
    /// Platform upgrade step run with the database version the install is upgrading from; each
    /// block applies only to versions below its threshold.
    /// </summary>
    public class AndroidUpdateManager : IPlatformUpdateManager
    {
        public async Task Update(decimal dbVersion)
        {
            // Only installs below 5.1 that already use detailed notification settings get their
            // reminder channels rebuilt, one call per stored event.
            if (dbVersion < 5.1m && GlobalServices.DeviceNotificationService.HasDetailedDeviceNotificationSettings())
            {
                //If the DetailedDeviceNotificationSettings has already been set it means the app is is using detailed settings to update the appropriate channles to setup proper caetgorie.
                //We cannot have a full update what can be done to migrate all recods is update the settings per record;
                try
                {
                    // A failure anywhere here is tracked and swallowed, so the upgrade goes on to
                    // the 9.9 step even when channel migration fails partway.
                    var iEvents = await ViewModelLocator.ContainerLocator.Container.Resolve<IEventStore>().GetAllEventsAsync();
                    // Direct cast to the concrete service; it throws if another implementation is
                    // registered, and that throw lands in the catch below.
                    var deviceNotificationService = (DeviceNotificationService)GlobalServices.DeviceNotificationService;

                    foreach (var evt in iEvents)
                    {
                        deviceNotificationService.GenerateEventReminderNotificationChannelForMigration(evt.MenuItem, evt.Id, evt.FamilyId, evt.ChildId);
                    }
                }
                catch (Exception ex)
                {
                    GlobalServices.Analytics.TrackError(ex, "PlatformUpdateManger", $"DB Version:{dbVersion}", true);
                }
            }

            // Independent of the block above: an install below 5.1 runs both steps in order.
            if (dbVersion < 9.9m)
            {
                //If its an existing install and the user does not have the permission setting to SetExactAndAllowWhileIdle which we need for our notifications
                //to optimise Pings for each active reminder with the goal of getting real time reminders firing regardless of App state.

                //Lets check if the user has any active reminders first on a background thread
                var reminderExists = (await GlobalServices.ReminderEngine.GetAllRemindersAsnyc().ConfigureAwait(false)).Any(r => r.IsActive);

                // From here reminderExists means "active reminders exist and notification
                // scheduling is not fully enabled".
                if (reminderExists)
                {
                    //Now lets v if any if the permissions are denies. We only check schedulingExact if no other permissions are denied.
                    reminderExists = !(await GlobalServices.DevicePermissionService.IsSchedulingOfNotificationsEnabled(true).ConfigureAwait(false));
                }

                //discovered bug that if we open the messages too quickly it crashes the app. Opening on a background thread mitigates this.
                if (reminderExists)
                {
                    //Lets show them the permissions issue 4 seconds later to prevent startup message overlap
                    _ = Task.Run(async () =>
                    {
                        // Fire and forget: Update returns without waiting for this delay or the
                        // message, and an exception here is not observed.
                        await Task.Delay(4000).ConfigureAwait(false);
                        Messenger.Default.Send(new ShowEnablePermissionMessage(PermissionRequestTypeEnum.ScheduleNotification, true));
                    });
                }
            }
        }
    }
}
