using System.Runtime.Serialization;

namespace FenraVel.Models.ReferenceData.String
{
    /// <summary>
    /// Pick-list item: A milestone a child can reach.
    /// </summary>
    [DataContract(Name = "MilestoneDescription", Namespace = "http://FenraVel.example/FenraVel")]
    public class MilestoneDescription : BaseStringReferenceData
    {
    }
}
