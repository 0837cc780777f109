/*
 * Holds no payload; the message type alone is the request.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class VerifySelectedFamilyAndChildMessage
    {
        public VerifySelectedFamilyAndChildMessage()
        {
        }
    }
}
