using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A reaction to a feeding or supplement.
    /// </summary>
    [DataContract(Name = "Reaction", Namespace = "http://FenraVel.example/FenraVel")]
    public class Reaction : BaseStringReferenceData
    {
    }
}
