/*
 * Notification permission kinds, each matching a check and request pair in
 * IDevicePermissionService.
 */
namespace FenraVel.Common.PCL.Contracts.Services.Notification
{
    public enum PermissionTypeEnum
    {
        DisplayNotification = 0,
        ScheduleNotification = 1,
        BackgroundNotification = 2,
    }
}
