/*
 * Sync operations driven by stores: callers pass in an entity store and get a SyncQueryResponse<T>
 * back from the server reads. No session or instance ids appear in these signatures.
 */
using System.Threading.Tasks;
using FenraVel.DataServiceClient.Common;
using FenraVel.DataServiceClient.Common.SyncInfo;
using FenraVel.Models.Event;
using System;
using System.Collections.Generic;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Common.PCL.Contracts.Services.Stores;

namespace FenraVel.DataServiceClient
{
    public interface ISyncEngine
    {
        /// <summary>
        /// The new() constraint lets an implementation construct T instances, which the other
        /// methods do not require.
        /// </summary>
        Task SendEntitiesToCloudAsync<T>(IEntityStore<T> store) where T : IEntity, new();
       
        Task<SyncQueryResponse<T>> GetAndProcessGlobalEntitiesFromServer<T>(IEntityStore<T> store) where T : IEntity;

        Task<List<IEntitySyncInfo>> GetEntitySyncInfoListFromServer();
       
        Task<SyncQueryResponse<T>> GetAndProcessFamilyEntitiesFromServer<T>(IFamilyEntityStore<T> store) where T : IFamilyEntity;

        Task<SyncQueryResponse<Event>> GetHiddenEventIdsFromServer(DateTime? lastSyncedOn);

        Task<bool> GetHasUnassignedPumpingActivitiesFromServer();

        Task MigrateUnassignedPumpingToFamily(Guid familyId);
    }
}
