/*
 * Routes sign-in and sign-out requests to the provider registered for the requested provider type.
 * Providers are indexed once at construction, one per type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.Common.PCL.Contracts.Models.Authentication;
using FenraVel.Common.PCL.Contracts.Services.Authentication;

namespace FenraVel.Common.PCL.Common.Services.Authentication
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly Dictionary<AuthProviderTypeEnum, IAuthProvider> _authProviders;

        public AuthenticationService(List<IAuthProvider> authProviders)
        {
            // Two providers with the same ProviderType make ToDictionary throw ArgumentException,
            // so construction fails.
            _authProviders = authProviders.ToDictionary(a => a.ProviderType);
        }

        public Task<AuthResult> Authenticate(AuthProviderTypeEnum providerType)
        {
            // A provider type with no registered provider throws KeyNotFoundException here instead
            // of returning a failed result.
            return _authProviders[providerType].Authenticate();
        }

        public Task<bool> SignOut(AuthProviderTypeEnum providerType)
        {
            return _authProviders[providerType].SignOut();
        }
    }
}
