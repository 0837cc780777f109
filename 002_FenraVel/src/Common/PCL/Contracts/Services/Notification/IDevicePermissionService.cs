/*
 * Checks and requests device permissions for displaying, scheduling and background notifications,
 * each kind as an async check paired with a request method.
 */
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.Contracts.Services.Notification
{
    public interface IDevicePermissionService
    {
        bool IsInProcessNotificationAvailable { get; }
        /// <summary>
        /// Takes a PermissionTypeEnum and answers asynchronously whether an in-app prompt for that
        /// permission can be shown.
        /// </summary>
        Task<bool> CanPromptInAppForPermission(PermissionTypeEnum permissionType);
        Task<bool> IsDisplayNotificationsEnabled();
        Task RequestDisplayNotificationPermission();

        /// <summary>
        /// exactTimeAllowed is passed in by the caller as part of the scheduling check.
        /// </summary>
        Task<bool> IsSchedulingOfNotificationsEnabled(bool exactTimeAllowed);
        Task RequestScheduleNotificationPermission();

        Task<bool> IsBackgroundNotificationsEnabled();
        Task RequestBackgroundNotificationPermission();
        bool AllowMarketingNotificationMessages();
    }
}
