/*
 * Reports that a trial started; IsExtension tells whether it extends an existing trial.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DisplayTrialStartedMessage
    {
        public bool IsExtension { get; }

        public DisplayTrialStartedMessage(bool isExtension)
        {
            IsExtension = isExtension;
        }
    }
}
