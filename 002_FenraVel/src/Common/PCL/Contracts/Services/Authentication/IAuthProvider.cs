/*
 * One sign-in provider: Authenticate yields an AuthResult, ProviderType names the provider, and
 * SignOut reports success as a bool.
 */
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.Common.PCL.Contracts.Models.Authentication;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.Contracts.Services.Authentication
{
    public interface IAuthProvider
    {
        Task<AuthResult> Authenticate();
        AuthProviderTypeEnum ProviderType { get; }
        Task<bool> SignOut();
    }
}
