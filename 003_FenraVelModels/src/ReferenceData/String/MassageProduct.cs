using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A product used in a massage.
    /// </summary>
    [DataContract(Name = "MassageProduct", Namespace = "http://FenraVel.example/FenraVel")]
    public class MassageProduct : BaseStringReferenceData
    {
    }
}
