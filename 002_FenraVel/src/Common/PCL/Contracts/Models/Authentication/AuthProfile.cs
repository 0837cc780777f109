/*
 * User name and email from a provider sign-in, carried inside AuthResult.
 */
namespace FenraVel.Common.PCL.Contracts.Models.Authentication
{
    public class AuthProfile
    {
        public string FirstName { get; set; }

        public string Lastname { get; set; }

        public string Email { get; set; }
    }
}
