/*
 * Carries no data; the message type on its own is the whole signal.
 */
namespace FenraVel.ViewModels.Messages
{
    public class NewDataReceivedFromServerMessage
    {
    }
}
