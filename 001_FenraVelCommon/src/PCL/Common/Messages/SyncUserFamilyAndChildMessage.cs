/*
 * Holds no data; the message type alone carries the meaning.
 */
namespace FenraVel.Common.PCL.Common.Messages
{
    public class SyncUserFamilyAndChildMessage
    {
        public SyncUserFamilyAndChildMessage()
        {
        }
    }
}
