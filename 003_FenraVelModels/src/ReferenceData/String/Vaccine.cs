using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A vaccine that can be given.
    /// </summary>
    [DataContract(Name = "Vaccine", Namespace = "http://FenraVel.example/FenraVel")]
    public class Vaccine : BaseStringReferenceData
    {
    }
}
