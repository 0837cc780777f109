/*
 * Reports that a join-options step finished, and whether it succeeded.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DupChildJoinOptionsCompletedMessage
    {
        public bool WasSuccessful { get; }

        public DupChildJoinOptionsCompletedMessage(bool wasSuccessful)
        {
            WasSuccessful = wasSuccessful;
        }
    }
}
