/*
 * Serializable payload holding a list of MedicationUsage entries. The auto-property has no
 * initializer, so the list is null until it is set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenraVel.Models.Health;

namespace FenraVel.Models.Event.ExtendedData
{
    [DataContract(Name = nameof(IllnessExtendedEventData), Namespace = "http://FenraVel.Me/FenraVel")]
    public class IllnessExtendedEventData
    {
        [DataMember]
        public List<MedicationUsage> MedicationUsages { get; set; }
    }
}
