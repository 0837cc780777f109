/*
 * A data-less message; its arrival alone is the signal.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class EditBreastFeedingSessionIntervalsMessage 
    {
        public EditBreastFeedingSessionIntervalsMessage()
        {
        }
    }
}
