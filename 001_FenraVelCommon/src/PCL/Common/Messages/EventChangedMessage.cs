/*
 * Carries one Event object, given at construction and read-only to others afterwards.
 */
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Messages
{
    public class EventChangedMessage
    {
        public Event Event { get; private set; }

        public EventChangedMessage(Event eventChanged)
        {
            Event = eventChanged;
        }
    }
}
