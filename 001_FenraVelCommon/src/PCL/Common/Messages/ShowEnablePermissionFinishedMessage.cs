/*
 * Carries a single settable boolean, IsEnabled, initialized from the constructor argument.
 */
namespace FenraVel.Common.PCL.Common.Messages
{
    public class ShowEnablePermissionFinishedMessage
    {
        public bool IsEnabled { get; set; }

        public ShowEnablePermissionFinishedMessage(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }
    }
}
