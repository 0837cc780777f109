using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: An amount of solid food eaten.
    /// </summary>
    [DataContract(Name = "SolidFoodAmount", Namespace = "http://FenraVel.example/FenraVel")]
    public class SolidFoodAmount : BaseStringReferenceData
    {
    }
}
