/*
 * Outcome states of a purchase: Unknown, Purchased and Cancelled take 0 to 2, while Error sits
 * apart at 99 and serializes as "99".
 */
using System.Runtime.Serialization;

namespace FenraVel.Common.PCL.Contracts.Enums
{
    [DataContract(Name = "PurchaseStateEnum", Namespace = "http://schemas.example/FenraVel")]
    public enum PurchaseStateEnum
    {
        [EnumMember(Value = "0")] Unknown,
        [EnumMember(Value = "1")] Purchased,
        [EnumMember(Value = "2")] Cancelled,

        [EnumMember(Value = "99")] Error=99,
    }
}
