/*
 * Holds no payload; delivery itself is the whole notification.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class FamilyChildDataReceivedFromServerMessage
    {
        public FamilyChildDataReceivedFromServerMessage()
        {
        }
    }
}
