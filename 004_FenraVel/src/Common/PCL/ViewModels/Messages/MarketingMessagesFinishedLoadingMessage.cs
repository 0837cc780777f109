/*
 * An empty message type; only its delivery matters.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class MarketingMessagesFinishedLoadingMessage
    {
        public MarketingMessagesFinishedLoadingMessage()
        {
        }
    }
}
