using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A supplement that can be given.
    /// </summary>
    [DataContract(Name = "SupplementDescription", Namespace = "http://FenraVel.example/FenraVel")]
    public class SupplementDescription : BaseStringReferenceData
    {
    }
}
