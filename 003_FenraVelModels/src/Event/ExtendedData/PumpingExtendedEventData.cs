/*
 * Serializable payload holding one RecurringPumpingLastActivityMethod value, which is the enum's
 * zero value until it is set.
 */
using System.Runtime.Serialization;
using FenraVel.Models.Enums.Event;

namespace FenraVel.Models.Event.ExtendedData
{
    [DataContract(Name = nameof(PumpingExtendedEventData), Namespace = "http://FenraVel.Me/FenraVel")]
    public class PumpingExtendedEventData
    {
        [DataMember]
        public RecurringPumpingLastActivityMethod RecurringPumpingLastActivityMethod { get; set; }
    }
}
