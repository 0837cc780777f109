/*
 * An empty signal message; subscribers respond only to its delivery.
 */
using GalaSoft.MvvmLight;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class UserViewingColorSettingsMessage
    {
        public UserViewingColorSettingsMessage()
        {
        }
    }
}
