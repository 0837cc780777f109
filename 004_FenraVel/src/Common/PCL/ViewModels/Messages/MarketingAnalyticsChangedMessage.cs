/*
 * Has no payload; sending it is the notification.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class MarketingAnalyticsChangedMessage
    {
        public MarketingAnalyticsChangedMessage()
        {
        }
    }
}
