/*
 * Sign-in and sign-out taking the provider type per call, returning the same AuthResult and bool
 * shapes as IAuthProvider.
 */
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.Common.PCL.Contracts.Models.Authentication;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.Contracts.Services.Authentication
{
    public interface IAuthenticationService
    {
        Task<AuthResult> Authenticate(AuthProviderTypeEnum providerType);

        Task<bool> SignOut(AuthProviderTypeEnum providerType);
    }
}
