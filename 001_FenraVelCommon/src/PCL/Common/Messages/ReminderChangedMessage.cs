/*
 * Wraps one Reminder given to the constructor, with a publicly settable property.
 */
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Messages
{
    public class ReminderChangedMessage
    {
        public Reminder Reminder { get; set; }

        public ReminderChangedMessage(Reminder reminder)
        {
            Reminder = reminder;
        }
    }
}
