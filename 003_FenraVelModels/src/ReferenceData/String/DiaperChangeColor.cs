using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A color seen at a diaper change.
    /// </summary>
    [DataContract(Name = "DiaperChangeColor", Namespace = "http://FenraVel.example/FenraVel")]
    public class DiaperChangeColor : BaseStringReferenceData
    {
    }
}
