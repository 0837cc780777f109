/*
 * Identifies the app store a purchase came from; each member serializes as its numeric string
 * under this data contract.
 */
using System.Runtime.Serialization;

namespace FenraVel.Common.PCL.Contracts.Enums
{
    [DataContract(Name = "AppStoreEnum", Namespace = "http://schemas.example/FenraVel")]
    public enum AppStoreEnum
    {
        [EnumMember(Value = "0")] Unknown=0,
        [EnumMember(Value = "1")] GooglePlay = 1,
        [EnumMember(Value = "2")] Apple = 2,
    }
}
