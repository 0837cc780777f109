/*
 * A signal message with no data; sending it is the whole notification.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DisplayMessageForiOSUpgradeOfMarketplaceServiceMessage
    {
        public DisplayMessageForiOSUpgradeOfMarketplaceServiceMessage()
        {
        }
    }
}
