/*
 * Server calls for account setup and upkeep: users, families, children, devices, family-share
 * lookups, purchases and profile deletion. AddUser, GetUserSessionId and GetUserFromToken take an
 * AuthResult, and GetAuthTokenFromSessionId takes a raw session id. Every other call takes a
 * userSessionId string, and the purchase and profile-deletion calls also take an instanceId.
 * Purchase queries return SyncQueryResponse<PurchaseDetail>, so callers check IsSuccess and
 * WasLocalUpdatedFromServer.
 */
using System;
using FenraVel.Common.PCL.Contracts.Models.Authentication;
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using FenraVel.DataServiceClient.Common;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Marketplace;
using DalbeTro.XDataService;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenraVel.DataServiceClient.Contracts
{
    public interface IRegistrationService
    {
        Task<string> GetAuthTokenFromSessionId(string sessionId);

        Task<User> AddUser(User user, AuthResult authResult);
        /// <summary>
        /// onlySimpleFields is passed on to the implementation. UpdateFamily carries the same flag;
        /// UpdateChild does not.
        /// </summary>
        Task<User> UpdateUser(string userSessionId, User user, bool onlySimpleFields);

        Task<string> GetUserSessionId(AuthResult authResult);
        Task<User> GetUserFromToken(AuthResult authResult);

        Task<IEnumerable<Family>> GetFamiliesForCurrentUser(string userSessionId);

		Task<Family> AddFamily(string userSessionId, Family family);
	    Task<Family> UpdateFamily(string userSessionId, Family family, bool onlySimpleFields);

	    Task<Child> AddChild(string userSessionId, Child child);
	    Task<Child> UpdateChild(string userSessionId, Child child);

        Task<RegistrationSyncResponse> SyncUserFamilyAndChild(string userSessionId, User clientUser);

        /// <summary>
        /// AddDeviceInfo also takes the owning userId, which UpdateDeviceInfo does not.
        /// </summary>
        Task<DeviceInfo> AddDeviceInfo(string userSessionId, DeviceInfo deviceInfo, bool isAnalyticsOn, Guid userId);
        Task<DeviceInfo> UpdateDeviceInfo(string userSessionId, DeviceInfo deviceInfo, bool isAnalyticsOn);

        Task<List<string>> GetChildrenForFamilyShare(string userSessionId, Guid shareId);
        Task<string> GetInviterUserName(string userSessionId, Guid shareId);
        Task<PurchaseDetail> ValidatePurchase(string userSessionId, string instanceId, PurchaseResultFromQuery purchase, Guid familyId);
        
		Task<SyncQueryResponse<PurchaseDetail>> GetPurchaseDetails(string userSessionId, string instanceId, DateTime? lastSyncedOn);
        /// <summary>
        /// Returns a query response rather than a single PurchaseDetail, so the result arrives as a
        /// list in Entities.
        /// </summary>
        Task<SyncQueryResponse<PurchaseDetail>> ReassignFamilyOnPurchaseDetail(string userSessionId, string instanceId, PurchaseDetail purchase, Guid familyId);

        Task<DeleteProfileResponse> CanDeleteProfile(User user, string userSessionId, string instanceId);
        Task<DeleteProfileResponse> PerformDeleteProfileAndData(User user, string userSessionId, string instanceId);
    }
}
