using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A kind of solid food.
    /// </summary>
    [DataContract(Name = "SolidFoodType", Namespace = "http://FenraVel.example/FenraVel")]
    public class SolidFoodType : BaseStringReferenceData
    {
    }
}
