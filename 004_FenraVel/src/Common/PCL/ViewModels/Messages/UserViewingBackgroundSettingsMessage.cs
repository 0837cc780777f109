/*
 * Carries no data; its arrival alone signals subscribers.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class UserViewingBackgroundSettingsMessage
    {
        public UserViewingBackgroundSettingsMessage()
        {
        }
    }
}
