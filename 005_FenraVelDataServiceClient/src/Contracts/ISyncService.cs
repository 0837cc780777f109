/*
 * Server-side sync contract. The generic AddEntity, UpdateEntity and DeleteEntity calls each push
 * one entity and return SyncResponse<T>. The Get calls pull changes since a nullable lastSyncedOn
 * for a child, family, user or global scope and return SyncQueryResponse<T>, whose
 * WasLocalUpdatedFromServer tells whether anything changed. The child, family and user getters
 * match the three IActivitySyncInfo classes by constraint and key. Alongside sit family sharing,
 * push registration, in-process activities, pumping migration, hidden events and marketing tags.
 * Most of these take a userSessionId; the two push setters are synchronous and take none.
 */
using System;
using FenraVel.Contracts.Models.Activity;
using FenraVel.DataServiceClient.Common;
using FenraVel.DataServiceClient.Common.SyncInfo;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using System.Collections.Generic;
using FenraVel.Common.PCL.Models.Setting;
using FenraVel.Models.Event;
using FenraVel.Models.InProcessActivity.Base;
using System.Threading.Tasks;

namespace FenraVel.DataServiceClient.Contracts
{
    public interface ISyncService
    {
        Task<SyncResponse<T>> AddEntity<T>(string userSessionId, string instanceId, T clientEntity) where T : FenraVel.Common.PCL.Contracts.Models.Activity.IEntity;

        Task<SyncResponse<T>> UpdateEntity<T>(string userSessionId, string instanceId, T clientEntity) where T : FenraVel.Common.PCL.Contracts.Models.Activity.IEntity;

        /// <summary>
        /// Only the id is sent, yet the response is typed by T, and T cannot be inferred from the
        /// arguments. Callers must therefore name the entity type explicitly.
        /// </summary>
        Task<SyncResponse<T>> DeleteEntity<T>(string userSessionId, string instanceId, Guid activityId) where T : FenraVel.Common.PCL.Contracts.Models.Activity.IEntity;

        Task<SyncQueryResponse<T>> GetChildActivities<T>(string userSessionId, string instanceId, DateTime? lastSyncedOn, Guid childId) where T : IChildActivity;

        Task<SyncQueryResponse<T>> GetFamilyActivities<T>(string userSessionId, string instanceId, DateTime? lastSyncedOn, Guid familyId) where T : IFamilyActivity;

        Task<SyncQueryResponse<T>> GetUserActivities<T>(string userSessionId, string instanceId, DateTime? lastSyncedOn, Guid userId) where T : IUserActivity;

        Task<SyncQueryResponse<T>> GetGlobalEntities<T>(string userSessionId, string instanceId, DateTime? lastSyncedOn, Guid userId) where T : FenraVel.Common.PCL.Contracts.Models.Activity.IEntity;

        /// <summary>
        /// Needs both the userId and the familyId, whereas GetFamilyActivities needs only the
        /// familyId.
        /// </summary>
        Task<SyncQueryResponse<T>> GetFamilyEntities<T>(string userSessionId, string instanceId, DateTime? lastSyncedOn, Guid userId, Guid familyId) where T : FenraVel.Common.PCL.Contracts.Models.Activity.IFamilyEntity;

        // Sharing
        Task AddOrUpdateFamilyShare(string userSessionId, Guid userId, FamilyShare share, bool updateStatusAndMemberId);
        Task<FamilyShare> GetFamilyShareByInviteCode(string userSessionId, string inviteCode);
        /// <summary>
        /// Takes a non-nullable DateTime, unlike the other change queries, so callers must supply
        /// an actual time.
        /// </summary>
        Task<IList<FamilyShare>> GetFamilyShares(string userSessionId, DateTime familySharesLastSyncedOn);

        Task<bool> SyncMemberSettings(string userSessionId, IList<FamilyShare> memberOfShares);

        // Notifications
        Task RegisterForPushNotifications(string userSessionId, PushRegistrationSettings settings);
        Task UnRegisterForPushNotifications(string userSessionId);
        void SetPushInstallationId(Guid pushInstallationId);
        void SetPushSandboxFlag(bool useSandbox);

		//InProcessActivities 
		Task<IList<TInProcessActivity>> GetChildInProcessActivities<TActivity, TInProcessActivity>(string userSessionId, Guid childId)
				where TActivity : IActivity
				where TInProcessActivity : InProcessActivityBase<TActivity>;

	    Task<bool> GetHasUnassignedPumpingActivitiesFromServer(string userSessionId);
        Task MigrateUnassignedPumpingToFamily(string userSessionId, Guid familyId);
	    /// <summary>
	    /// SyncQueryResponse&lt;T&gt; requires T : IEntity, so Event must implement that interface
	    /// for this signature to compile.
	    /// </summary>
	    Task<SyncQueryResponse<Event>> GetHiddenEventsFromServer(string userSessionId, DateTime? lastSyncedOn);

        /// <summary>
        /// Returns no value. Of IActivitySyncInfo's members, only LastSyncedOn, DoNotPerformSync
        /// and DownloadActivityCount have setters, so those are what an implementation can write
        /// back on each listed item.
        /// </summary>
        Task RefreshActivitySyncInfoListFromServer(string userSessionId, string instanceId, 
            Guid userId, List<IActivitySyncInfo> clientSyncItems);

        Task RefreshEntitySyncInfoListFromServer(string userSessionId, string instanceId,
            Guid userId, List<IEntitySyncInfo> clientSyncItems);

        Task AddMarketingTag(string userSessionId, string tag);
    }
}
