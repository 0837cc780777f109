/*
 * Plain data-contract record of an activity type name, a child Guid and a LastPrompted time; all
 * three are auto-properties with no change checks, and all are serialized.
 */
using System;
using System.Runtime.Serialization;

namespace FenraVel.Models.Event
{
    [DataContract(Name = "AddNewEventPromptHistory", Namespace = "http://FenraVel.Me/FenraVel")]
    public class AddNewEventPromptHistory
    {
        [DataMember]
        public String ActivityTypeName { get; set; }

        [DataMember]
        public Guid ChildId { get; set; }

        [DataMember]
        public DateTime LastPrompted { get; set; }
    }
}
