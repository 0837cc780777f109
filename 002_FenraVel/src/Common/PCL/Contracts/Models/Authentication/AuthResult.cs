/*
 * Result of one provider sign-in: a success flag, a token, any caught exception and the user
 * profile.
 */
using System;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;

namespace FenraVel.Common.PCL.Contracts.Models.Authentication
{
    public class AuthResult
    {
        /// <summary>
        /// The provider type is fixed at construction; every other property starts at its default,
        /// so IsSuccess stays false until set.
        /// </summary>
        public AuthResult(AuthProviderTypeEnum authProviderType)
        {
            AuthProviderType = authProviderType;
        }

        public bool IsSuccess { get; set; }

        public string Token { get; set; }

        public Exception Exception { get; set; }

        public AuthProviderTypeEnum AuthProviderType { get; }

        public AuthProfile AuthProfile { get; set; }
    }
}
