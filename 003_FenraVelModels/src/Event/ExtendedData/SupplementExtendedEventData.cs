/*
 * Serializable payload holding a list of SupplementUsage entries. The auto-property has no
 * initializer, so the list is null until it is set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Models.Health;

namespace FenraVel.Models.Event.ExtendedData
{
    [DataContract(Name = nameof(SupplementExtendedEventData), Namespace = "http://FenraVel.Me/FenraVel")]
    public class SupplementExtendedEventData
    {
        [DataMember]
        public List<SupplementUsage> SupplementUsages { get; set; }
    }
}
