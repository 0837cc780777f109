/*
 * Serializable reminder payload that repeats several Event values under the same or similar names,
 * such as EventId for Id and EventType for Type, and adds an EventOccursAt timestamp. It is a
 * plain class with no base class, no change notification and no logic, so every value is stored
 * exactly as assigned.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Enums.Event;

namespace FenraVel.Models.DeviceNotification
{
    [DataContract(Name = nameof(EventReminderNotificationData), Namespace = "http://FenraVel.Me/FenraVel")]
    public class EventReminderNotificationData
    {
        [DataMember]
        public Guid EventId { get; set; }
        
        [DataMember]
        public ValidMenuItems MenuItem { get; set; }

        [DataMember]
        public DateTime EventOccursAt { get; set; }

        [DataMember]
        public Guid FamilyId { get; set; }

        [DataMember]
        public Guid ChildId { get; set; }

        [DataMember]
        public string CustomLabel { get; set; }

        [DataMember]
        public string ExtendedActivityData { get; set; }

        [DataMember]
        public EventType EventType { get; set; }

        [DataMember]
        public IntervalStartMethod RecurringEventIntervalStartMethod { get; set; }
    }
}
