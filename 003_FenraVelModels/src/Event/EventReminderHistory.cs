/*
 * Data-contract record implementing IEntity that ties an EventId to a BasedOnActivityId and that
 * activity's occurrence time, plus LastRunOn and LastUpdatedOn stamps. Its members are
 * auto-properties only, so there is no equality check or RaisePropertyChanged call.
 */
using FenraVel.Common.PCL.Contracts.Models.Activity;
using System;
using System.Runtime.Serialization;

namespace FenraVel.Models.Event
{
    [DataContract(Name = "EventReminderHistory", Namespace = "http://FenraVel.Me/FenraVel")]
    public class EventReminderHistory : IEntity
    {
        [DataMember]
        public System.Guid Id { get; set; }

        [DataMember]
        public System.DateTime LastUpdatedOn { get; set; }

        [DataMember]
        public System.DateTime LastRunOn { get; set; }

        [DataMember]
        public System.Guid BasedOnActivityId { get; set; }

        [DataMember]
        public System.DateTime BasedOnActivityOccurred { get; set; }

        [DataMember]
        public System.Guid EventId { get; set; }
    }
}
