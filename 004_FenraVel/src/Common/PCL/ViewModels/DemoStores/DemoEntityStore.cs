/*
 * Keeps entities of one type in a private in-memory list and serves them through the async and
 * observable shapes of IEntityStore<T>, so demo view models can make the same calls they would
 * make on a real store. Saves give new entities an Id and replace any stored entity that has the
 * same Id, while loads read the list directly. The sync members keep no state: they report nothing
 * to sync, store nothing, and give the current local time as the last sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;

namespace FenraVel.Common.PCL.ViewModels.DemoStores
{
    public class DemoEntityStore<T> : IEntityStore<T> where T : IEntity
    {
        private readonly List<T> _entities;

        public DemoEntityStore()
        {
            _entities=new List<T>();
        }

        /// <summary>
        /// ToObservable walks the list when something subscribes, not when the task completes, so a
        /// subscriber sees the list as it is at subscription.
        /// </summary>
        public Task<IObservable<T>> LoadAllAsync()
        {
            return Task.FromResult(_entities.ToObservable());
        }

        public Task<T> LoadAsync(Guid entityId)
        {
            return Task.FromResult(_entities.FirstOrDefault(e => e.Id == entityId));
        }

        public Task<IObservable<T>> LoadAsync(Func<T, bool> predicate)
        {
            return Task.FromResult(_entities.Where(predicate).ToObservable());
        }

        public Task<Guid> SaveAsync(T entity)
        {
            return SaveAsync(entity, false);
        }

        /// <summary>
        /// An empty Guid marks a new entity, which gets a fresh Id. Any other Id first removes the
        /// stored entity with that Id, and the entity is then appended, so an update moves it to
        /// the end. For example, saving X with Id g into a list holding entities g and h gives h,
        /// X.
        /// </summary>
        public async Task<Guid> SaveAsync(T entity, bool doNotStoreSyncRecord)
        {
            if (entity.Id == default(Guid))
                entity.Id = Guid.NewGuid();
            else
                await DeleteAsync(entity.Id);

            _entities.Add(entity);
            return entity.Id;
        }

        public Task DeleteAsync(Func<T, bool> predicate)
        {
            _entities.Remove(predicate);
            return Task.FromResult(true);
        }

        public Task DeleteAsync(Guid entityId)
        {
            return DeleteAsync(e => e.Id == entityId);
        }

        public Task DeleteAsync(Guid entityId, bool doNotStoreSyncRecord)
        {
            return DeleteAsync(e => e.Id == entityId);
        }

        public Task DeleteSyncRecordsByIdAsync(Guid entityId)
        {
            return Task.FromResult(true);
        }

        public IObservable<Guid> GetDeleteIdsToSync()
        {
            return Observable.Empty<Guid>();
        }

        public IObservable<T> GetCreateOrUpdateEntitiesToSync(SyncActionEnum syncActionEnum)
        {
            return Observable.Empty<T>();
        }

        public Task<DateTime?> GetLastSyncedOnAsync()
        {
            return Task.FromResult((DateTime?)DateTime.Now);
        }

        public Task SaveLastSyncedOnAsync(DateTime responseLastSyncedOn)
        {
            return Task.FromResult(true);
        }
    }
}
