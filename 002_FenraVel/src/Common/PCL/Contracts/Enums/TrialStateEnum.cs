/*
 * Trial lifecycle of an add-on, held in AddOnProduct.TrialState.
 */
using System.Runtime.Serialization;

namespace FenraVel.Common.PCL.Contracts.Enums
{
    [DataContract(Name = "TrialStateEnum", Namespace = "http://schemas.example/FenraVel")]
    public enum TrialStateEnum
    {
        /// <summary>
        /// A plain EnumMember serializes each value by its member name, not its number.
        /// </summary>
        [EnumMember]
        Unknown,
        [EnumMember]
        Allowed,
        [EnumMember]
        Running,
        [EnumMember]
        Expired
    }
}
