using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: An amount seen at a diaper change.
    /// </summary>
    [DataContract(Name = "DiaperChangeAmount", Namespace = "http://FenraVel.example/FenraVel")]
    public class DiaperChangeAmount : BaseStringReferenceData
    {
    }
}
