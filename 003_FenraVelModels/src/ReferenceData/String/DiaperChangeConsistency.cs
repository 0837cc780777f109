using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A consistency seen at a diaper change.
    /// </summary>
    [DataContract(Name = "DiaperChangeConsistency", Namespace = "http://FenraVel.example/FenraVel")]
    public class DiaperChangeConsistency : BaseStringReferenceData
    {
    }
}
