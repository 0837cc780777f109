using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A content a bottle can hold.
    /// </summary>
    [DataContract(Name = "BottleContents", Namespace = "http://FenraVel.example/FenraVel")]
    public class BottleContents : BaseStringReferenceData
    {
    }
}
