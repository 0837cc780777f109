/*
 * Wraps a registration service so callers reach user, family, child, device, family-share,
 * purchase and profile-deletion operations without handling session ids themselves. Most methods
 * forward to the service with the stored session id as the first argument, so UserSessionId must
 * be set before they are called. RegisterUser instead uses AuthResult, which must be set first.
 * The only state kept is the session id and the auth result, and both are set from outside.
 */
using Funq;
using FenraVel.Common.PCL.Contracts.Models.Authentication;
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using FenraVel.Contracts.Services.Dispatcher;
using FenraVel.DataServiceClient.Common;
using FenraVel.DataServiceClient.Contracts;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Marketplace;
using DalbeTro.XDataService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;

namespace FenraVel.DataServiceClient
{
    public class Registration : IRegistrationEngine
    {

        #region fields
        IDispatcherService _dispatcher = null;
        IRegistrationService _registrationService;

        /// <summary>
        /// Credentials passed to AddUser and GetUserSessionId during RegisterUser. No other method
        /// here reads them.
        /// </summary>
        public AuthResult AuthResult { get; set; }
        private string _userSessionId;

        /// <summary>
        /// Session id sent with nearly every service call. An empty string triggers Debugger.Break
        /// in the setter, but the value is still stored.
        /// </summary>
        public string UserSessionId  
        {
          get
          {
            return _userSessionId;
          }

          set
          {
            if (value == string.Empty)
            {
              Debugger.Break();
            }

            _userSessionId = value;
          }
        }

        #endregion
        /// <summary>
        /// Only the service is set here. The session id and auth result stay unset until the caller
        /// assigns them.
        /// </summary>
        public Registration(IRegistrationService registrationService)
        {
            _registrationService = registrationService;

        }

     

        public Task<string> GetAuthTokenFromSessionId(string sessionId)
        {
          return _registrationService.GetAuthTokenFromSessionId (sessionId);
        }

        /// <summary>
        /// Adds the user with AuthResult. If the returned user has no session id, a second call
        /// fetches one for the same AuthResult and puts it on the returned user. The result is not
        /// copied into UserSessionId, so the caller must do that before making session-based calls.
        /// </summary>
        public async Task<User> RegisterUser(User userToRegister)
        {
            User userToReturn = null;

            userToReturn = await _registrationService.AddUser(userToRegister, this.AuthResult).ConfigureAwait(false);

            if (userToReturn.SessionId == null)
            {
              var sessionId = await _registrationService.GetUserSessionId(this.AuthResult).ConfigureAwait(false);
              userToReturn.SessionId = sessionId;
            }

            return userToReturn;

        }

        /// <summary>
        /// onlySimpleFields is passed through unchanged, and the service decides what it limits.
        /// </summary>
        public Task<User> UpdateUser(User user, bool onlySimpleFields = false)
        {
          return _registrationService.UpdateUser(UserSessionId, user, onlySimpleFields);
        }

        public Task<User> GetUserFromAuthResult(AuthResult authResult)
        {
          return _registrationService.GetUserFromToken(authResult);
        }

        /// <summary>
        /// The service picks the families by session id. Its result is copied into a new
        /// ObservableCollection so bound views can observe later additions and removals.
        /// </summary>
        public async Task<ObservableCollection<Family>> GetFamiliesFromCurrentUser(Guid userId)
        {
            return new ObservableCollection<Family>(await _registrationService.GetFamiliesForCurrentUser(UserSessionId).ConfigureAwait(false));
        }

        public Task<Family> CreateFamily(Family family)
        {
            return _registrationService.AddFamily(UserSessionId, family);
        }

        public Task<Family> UpdateFamily(Family family, bool onlySimpleFields = false)
        {
          return _registrationService.UpdateFamily(UserSessionId, family, onlySimpleFields);
        }

        public Task<Child> CreateChild(Child child)
        {
            // This catch only sees exceptions thrown while AddChild builds its task. A task that
            // faults later reaches the caller's await without passing through here.
            try
            {
                return _registrationService.AddChild(UserSessionId, child);
            }
            catch (Exception)
            {
                Debugger.Break();
                throw;
            }

        }

        public Task<Child> UpdateChild(Child child)
        {
            try
            {
                return _registrationService.UpdateChild(UserSessionId, child);
            }
            catch (Exception)
            {
                Debugger.Break();
                throw;
            }
        }


        /// <summary>
        /// Of the two device calls, only the create call sends a user id. UpdateDeviceInfo
        /// identifies the user through the session alone.
        /// </summary>
        public Task<DeviceInfo> CreateDeviceInfo(DeviceInfo deviceInfo, bool isAnalyticsOn, Guid userId)
        {
         return _registrationService.AddDeviceInfo(UserSessionId, deviceInfo,isAnalyticsOn,userId);
        }


        public Task<DeviceInfo> UpdateDeviceInfo(DeviceInfo deviceInfo, bool isAnalyticsOn)
        {
          return _registrationService.UpdateDeviceInfo(UserSessionId, deviceInfo, isAnalyticsOn);

        }

        public async Task<RegistrationSyncResponse> SyncUserFamilyAndChild(User clientUser)
        {
          if (UserSessionId == string.Empty)
          {
            Debugger.Break();
          }
        
          // The call is awaited here instead of having its task returned, so the empty-session
          // check above runs first.
          return await _registrationService.SyncUserFamilyAndChild(UserSessionId, clientUser).ConfigureAwait(false);
        }

        public Task<List<string>> GetChildrenForFamilyShare(Guid shareId)
        {
          // Reads the backing field directly, which gives the same value the UserSessionId getter
          // returns.
          return _registrationService.GetChildrenForFamilyShare(_userSessionId, shareId);
        }

        public Task<string> GetInviterUserName(Guid shareId)
        {
          return _registrationService.GetInviterUserName(_userSessionId, shareId);
        }

        public Task<PurchaseDetail> ValidatePurchase(PurchaseResultFromQuery purchase, Guid familyId, string instanceId)
        {
          // The service expects its arguments in the order session, instanceId, purchase,
          // familyId, which differs from this method's parameter order.
          return _registrationService.ValidatePurchase(_userSessionId, instanceId, purchase, familyId);
        }

        public Task<SyncQueryResponse<PurchaseDetail>> GetPurchaseDetails(string instanceId, DateTime? lastSyncedOn)
        {
          return _registrationService.GetPurchaseDetails(_userSessionId, instanceId, lastSyncedOn);
        }

        public Task<SyncQueryResponse<PurchaseDetail>> ReassignFamilyOnPurchaseDetail(PurchaseDetail purchase, Guid familyId, string instanceId)
        {
          return _registrationService.ReassignFamilyOnPurchaseDetail(_userSessionId, instanceId, purchase, familyId);

        }

        public Task<DeleteProfileResponse> CanDeleteProfile(User user, string instanceId)
        {
          // Here the user comes before the session id, unlike the session-first calls above.
          return _registrationService.CanDeleteProfile(user, _userSessionId, instanceId);

        }

        public Task<DeleteProfileResponse> PerformDeleteProfileAndData(User user, string instanceId)
        {
          return _registrationService.PerformDeleteProfileAndData(user, _userSessionId, instanceId);
        }
    }
}
