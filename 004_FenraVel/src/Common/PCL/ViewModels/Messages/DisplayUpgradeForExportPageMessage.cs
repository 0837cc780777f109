/*
 * A signal message with no payload; its arrival is the notification.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DisplayUpgradeForExportPageMessage
    {
        public DisplayUpgradeForExportPageMessage()
        {
        }
    }
}
