using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A medication that can be given.
    /// </summary>
    [DataContract(Name = "Medication", Namespace = "http://FenraVel.example/FenraVel")]
    public class Medication : BaseStringReferenceData
    {
    }
}
