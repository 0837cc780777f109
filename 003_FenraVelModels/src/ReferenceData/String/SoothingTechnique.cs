using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A technique used to soothe crying.
    /// </summary>
    [DataContract(Name = "SoothingTechnique", Namespace = "http://FenraVel.example/FenraVel")]
    public class SoothingTechnique : BaseStringReferenceData
    {
    }
}
