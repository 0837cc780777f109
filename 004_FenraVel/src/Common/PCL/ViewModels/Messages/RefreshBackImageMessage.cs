/*
 * An empty message type; sending it is the whole signal.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class RefreshBackImageMessage
    {
    }
}
