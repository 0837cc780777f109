using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A condition seen during an illness.
    /// </summary>
    [DataContract(Name = "IllnessCondition", Namespace = "http://FenraVel.example/FenraVel")]
    public class IllnessCondition : BaseStringReferenceData
    {
    }
}
