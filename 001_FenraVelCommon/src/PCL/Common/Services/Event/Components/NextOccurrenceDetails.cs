/*
 * Plain mutable holder that pairs an event and its reminder with the date and time of that event's
 * next occurrence.
 */
using System;
using FenraVel.Models.Event;

namespace FenraVel.Common.PCL.Common.Services.Event.Components
{
    public class NextOccurrenceDetails
    {
        public NextOccurrenceDetails(global::FenraVel.Models.Event.Event nextOccurenceEvent, Reminder reminder, DateTime nextOccurrence)
        {
            Event = nextOccurenceEvent;
            Reminder = reminder;
            NextOccurrence = nextOccurrence;
        }

        public global::FenraVel.Models.Event.Event Event { get; set; }
        public Reminder Reminder { get; set; }

        public DateTime NextOccurrence { get; set; }
    }
}
