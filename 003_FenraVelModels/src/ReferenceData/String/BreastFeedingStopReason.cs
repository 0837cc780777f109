using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A reason a breast feeding interval stopped.
    /// </summary>
    [DataContract(Name = "BreastFeedingStopReason", Namespace = "http://FenraVel.example/FenraVel")]
    public class BreastFeedingStopReason : BaseStringReferenceData
    {
    }
}
