/*
 * Flags enum of purchasable levels, so one value can hold several at once.
 */
using System;
using System.Runtime.Serialization;

namespace FenraVel.Contracts.Enums
{
    [DataContract(Name = "AppPurchaseLevelEnum", Namespace = "http://schemas.example/FenraVel")]
    [Flags]
    public enum AppPurchaseLevelEnum
    {
        /// <summary>
        /// Values are powers of two with 2 unused; for example Free | AdFree is 1 + 8 = 9, and
        /// HasFlag returns true for both.
        /// </summary>
        [EnumMember] Unknown = 0,
        [EnumMember] Free = 1,
        [EnumMember] IAPPro = 4,
        [EnumMember] AdFree = 8,
        [EnumMember] Health = 16,
        [EnumMember] Export = 32,
        [EnumMember] AllStats = 64,
        [EnumMember] BabyCare = 128,
        [EnumMember] ProFamily = 256,
        [EnumMember] MilkBank = 512,
    }
}
