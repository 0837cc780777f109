/*
 * An empty message; subscribers act only because it arrived.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class FamilyChildChangedMessage
    {
        public FamilyChildChangedMessage()
        {
        }
    }
}
