/*
 * Marketplace error that carries a technical message plus separate text meant for the user.
 */
using System;

namespace FenraVel.Common.PCL.Contracts.Services.Marketplace
{
    public class MarketplaceServiceException : Exception
    {
        public string UserFriendlyDetails { get; }

        public MarketplaceServiceException(string message, string userFriendlyDetails) : base(message)
        {
            UserFriendlyDetails = userFriendlyDetails;
        }

        /// <summary>
        /// This overload also keeps the underlying exception as InnerException; both constructors
        /// require UserFriendlyDetails, which has no setter and cannot change afterward.
        /// </summary>
        public MarketplaceServiceException(string message, Exception exception, string userFriendlyDetails) : base(message, exception)
        {
            UserFriendlyDetails = userFriendlyDetails;
        }
    }  
}
