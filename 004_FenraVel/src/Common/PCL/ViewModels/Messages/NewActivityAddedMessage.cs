/*
 * Announces a newly added activity through the IActivity interface; the property stays settable
 * after construction.
 */
using FenraVel.Contracts.Models.Activity;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class NewActivityAddedMessage
    {
        public IActivity Activity { get; set; }

        public NewActivityAddedMessage(IActivity activity)
        {
            Activity = activity;
        }
    }
}
