/*
 * Message object carrying one boolean, IsEnabled, which the constructor sets and callers may
 * change afterwards.
 */
using System.Reactive.Linq;

namespace FenraVel.Common.PCL.Common.Messages
{
    public class EnableDeviceNotificationFinishedMessage
    {
        public bool IsEnabled { get; set; }

        public EnableDeviceNotificationFinishedMessage(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }
    }
}
