using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A possible reason for crying.
    /// </summary>
    [DataContract(Name = "CryingReason", Namespace = "http://FenraVel.example/FenraVel")]
    public class CryingReason : BaseStringReferenceData
    {
    }
}
