/*
 * A signal message with no data of its own.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class InviteAcceptedMessage
    {
        public InviteAcceptedMessage()
        {
        }
    }
}
