/*
 * Lists the three notification kinds a permission request can be about.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public enum PermissionRequestTypeEnum
    {
        DisplayNotification,
        ScheduleNotification,
        SharingNotification,
    }
}
