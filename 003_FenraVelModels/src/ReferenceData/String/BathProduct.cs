using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A product used at bath time.
    /// </summary>
    [DataContract(Name = "BathProduct", Namespace = "http://FenraVel.example/FenraVel")]
    public class BathProduct : BaseStringReferenceData
    {
    }
}
