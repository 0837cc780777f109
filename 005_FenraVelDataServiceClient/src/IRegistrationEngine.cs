/*
 * Client-side registration contract that mirrors IRegistrationService. Its methods drop the
 * userSessionId argument, and the interface instead carries AuthResult and UserSessionId as
 * settable properties. Calls take only the domain objects, plus an instanceId for purchases and
 * profile deletion. onlySimpleFields defaults to false on UpdateUser and UpdateFamily.
 */
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Models.Authentication;
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using FenraVel.DataServiceClient.Common;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Marketplace;
using DalbeTro.XDataService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FenraVel.DataServiceClient
{
    public interface IRegistrationEngine
    {
	    AuthResult AuthResult { get; set; }
	    string UserSessionId { get; set; }
        Task<User> RegisterUser(User userToRegister);
        Task<User> UpdateUser(User user, bool onlySimpleFields = false);
        Task<User> GetUserFromAuthResult(AuthResult authResult);
        /// <summary>
        /// Takes a userId and returns an ObservableCollection, whereas the service's
        /// GetFamiliesForCurrentUser takes a session id and returns an IEnumerable.
        /// </summary>
        Task<ObservableCollection<Family>> GetFamiliesFromCurrentUser(Guid userId);
        Task<Family> CreateFamily(Family family);
	    Task<Family> UpdateFamily(Family family, bool onlySimpleFields = false);
	    Task<Child> CreateChild(Child child);
	    Task<Child> UpdateChild(Child child);
        Task<DeviceInfo> CreateDeviceInfo(DeviceInfo deviceInfo, bool isAnalyticsOn, Guid userId);
        Task<DeviceInfo> UpdateDeviceInfo(DeviceInfo deviceInfo, bool isAnalyticsOn);
        Task<RegistrationSyncResponse> SyncUserFamilyAndChild(User clientUser);

        Task<List<string>> GetChildrenForFamilyShare(Guid shareId);
        Task<string> GetInviterUserName(Guid shareId);

        /// <summary>
        /// Here instanceId comes last, while in the service it follows the session id. Keep the
        /// argument order in mind when forwarding.
        /// </summary>
        Task<PurchaseDetail> ValidatePurchase(PurchaseResultFromQuery purchase, Guid familyId, string instanceId);
        Task<SyncQueryResponse<PurchaseDetail>> GetPurchaseDetails(string instanceId, DateTime? lastSyncedOn);
        Task<SyncQueryResponse<PurchaseDetail>> ReassignFamilyOnPurchaseDetail(PurchaseDetail purchase, Guid familyId, string instanceId);

        Task<DeleteProfileResponse> CanDeleteProfile(User user, string instanceId);
        Task<DeleteProfileResponse> PerformDeleteProfileAndData(User user, string instanceId);
    }
}
