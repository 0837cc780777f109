/*
 * Wraps one MarketingMessage passed to the constructor; the Message property stays publicly
 * settable afterwards.
 */
using FenraVel.Models.Setting.Marketing;

namespace FenraVel.Common.PCL.Common.Messages
{
    public class MarketingMessageStateChanged
    {
        public MarketingMessage Message { get; set; }

        public MarketingMessageStateChanged(MarketingMessage message)
        {
            Message = message;
        }
    }
}
