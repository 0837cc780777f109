using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A reason a sleep was interrupted.
    /// </summary>
    [DataContract(Name = "SleepingInterruptionReason", Namespace = "http://FenraVel.example/FenraVel")]
    public class SleepingInterruptionReason : BaseStringReferenceData
    {
    }
}
