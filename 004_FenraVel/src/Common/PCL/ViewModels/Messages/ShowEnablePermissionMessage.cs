/*
 * Asks for a permission prompt of the given type; EditReminderViewModel sends it and then waits
 * for ShowEnablePermissionFinishedMessage. CalledFromUpdate defaults to false.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class ShowEnablePermissionMessage
    {
        public PermissionRequestTypeEnum PermissionRequestTypeEnum { get; }

        public bool CalledFromUpdate { get; }

        public ShowEnablePermissionMessage(PermissionRequestTypeEnum permissionRequestTypeEnum, bool calledFromUpdate = false)
        {
            PermissionRequestTypeEnum = permissionRequestTypeEnum;
            CalledFromUpdate = calledFromUpdate;
        }
    }
}
