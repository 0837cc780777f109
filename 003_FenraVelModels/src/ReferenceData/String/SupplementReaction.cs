using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A reaction to a supplement.
    /// </summary>
    [DataContract(Name = "SupplementReaction", Namespace = "http://FenraVel.example/FenraVel")]
    public class SupplementReaction : BaseStringReferenceData
    {
    }
}
