/*
 * Creates, schedules and cancels device notifications carrying IDeviceNotificationData, and
 * handles badge refresh, settings navigation, reminder deletion and toasts.
 */
using FenraVel.Common.PCL.Contracts.Models.DeviceNotification;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using System;
using System.Threading.Tasks;

namespace FenraVel.Contracts.Services.Notification
{
    public interface IDeviceNotificationService 
    {
        /// <summary>
        /// The three flags choose an ongoing notification, whether a timestamp shows, and whether
        /// it shows a running timer.
        /// </summary>
        Task GenerateNotificationAsync(DateTime occurredAt, string caption, string message, IDeviceNotificationData data,
            bool isOngoing, bool showTimeStamp, bool isRunningTimer);
        Task ScheduleNotificationAsync(DateTime runAt, string caption, string message, IDeviceNotificationData data);
        Task CancelNotificationAsync(string key);

        /// <summary>
        /// Cancels by key prefix rather than by one exact key.
        /// </summary>
        Task CancelNotificationsByPrefixAsync(string prefix);

        Task RefreshBadgeIcon();

        bool HasDetailedDeviceNotificationSettings();
        /// <summary>
        /// Takes the menu item plus event, family and child ids to open settings for one event
        /// reminder.
        /// </summary>
        void NavigateToNotificationSettingsForEventReminder(ValidMenuItems menuItem, Guid eventId, Guid familyId, Guid childId);
        void EventReminderDeleted(Guid eventId);
        void DisplayToast(string message);
    }
}
