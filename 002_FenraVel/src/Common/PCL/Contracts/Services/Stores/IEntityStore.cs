/*
 * Async store for entities of type T that also tracks what to sync: created or updated entities,
 * deleted ids, and a last-synced timestamp. Overloads of SaveAsync and DeleteAsync that take
 * doNotStoreSyncRecord let callers change data without a sync record.
 */
using System;
using System.Threading.Tasks;
using FenraVel.Contracts.Enums;

namespace FenraVel.Common.PCL.Contracts.Services.Stores
{
    public interface IEntityStore<T>
    {
        Task<IObservable<T>> LoadAllAsync();

        Task<T> LoadAsync(Guid entityId);

        Task<IObservable<T>> LoadAsync(Func<T, bool> predicate);

        Task<Guid> SaveAsync(T entity);

        Task<Guid> SaveAsync(T entity, bool doNotStoreSyncRecord);

        Task DeleteAsync(Func<T, bool> predicate);

        Task DeleteAsync(Guid entityId);

        Task DeleteAsync(Guid entityId, bool doNotStoreSyncRecord);

        Task DeleteSyncRecordsByIdAsync(Guid entityId);

        /// <summary>
        /// Unlike the loaders, the sync queries return their observables directly rather than
        /// through a Task.
        /// </summary>
        IObservable<Guid> GetDeleteIdsToSync();

        IObservable<T> GetCreateOrUpdateEntitiesToSync(SyncActionEnum syncActionEnum);
        Task<DateTime?> GetLastSyncedOnAsync();
        Task SaveLastSyncedOnAsync(DateTime responseLastSyncedOn);
    }  
}
