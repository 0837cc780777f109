using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A carrier used outdoors.
    /// </summary>
    [DataContract(Name = "OutdoorCarrier", Namespace = "http://FenraVel.example/FenraVel")]
    public class OutdoorCarrier : BaseStringReferenceData
    {
    }
}
