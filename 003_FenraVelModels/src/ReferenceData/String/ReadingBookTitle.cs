using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: The title of a book read.
    /// </summary>
    [DataContract(Name = "ReadingBookTitle", Namespace = "http://FenraVel.example/FenraVel")]
    public class ReadingBookTitle : BaseStringReferenceData
    {
    }
}
