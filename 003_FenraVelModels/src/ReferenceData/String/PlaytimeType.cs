using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A kind of play.
    /// </summary>
    [DataContract(Name = "PlaytimeType", Namespace = "http://FenraVel.example/FenraVel")]
    public class PlaytimeType : BaseStringReferenceData
    {
    }
}
