/*
 * Lists the sign-in providers a request can target, with Unknown as the zero default.
 */
namespace FenraVel.Common.PCL.Contracts.Enums.Authentication
{
    public enum AuthProviderTypeEnum
    {
        Unknown,
        Facebook,
        Google,
        Apple
    }
}
