using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A unit a dosage is given in.
    /// </summary>
    [DataContract(Name = "DosageType", Namespace = "http://FenraVel.example/FenraVel")]
    public class DosageType : BaseStringReferenceData
    {
    }
}
