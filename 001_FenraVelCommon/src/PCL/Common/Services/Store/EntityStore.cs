/*
 * Stores entities of type T as one file each under a directory chosen by the subclass, reading and
 * writing through IFileStore. Each save or delete can also drop an empty marker file into a
 * RecordsToSync subdirectory, and the sync methods later read these markers back to find which ids
 * to create, update or delete. Saving an existing id first deletes its old files without a marker,
 * then writes the entity, so an entity keeps one file per id. Load methods return deferred
 * observables: no file is read until subscription, and the reads then run one after another.
 * Overridable Pre/Post hooks wrap every save and delete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Enums;

namespace FenraVel.Common.PCL.Common.Services.Store
{
    public abstract class EntityStore<T> : IEntityStore<T> 
        where T : IEntity
    {
        /// <summary>
        /// Subdirectory of the store path holding the per-action marker files and the LastSyncedOn
        /// file.
        /// </summary>
        public const string SyncStoreDirName = "RecordsToSync";
        public static readonly string LastSyncedOnFileName = string.Concat("LastSyncedOn", FileNameHelper.FileNameExt);

        private readonly IFileStore _fileStore;
        /// <summary>
        /// When true, UpdateSyncRecordAsync returns at once, so no marker is written whatever
        /// doNotStoreSyncRecord says.
        /// </summary>
        private readonly bool _syncingDisabled;

        public abstract string GetStorePath();

        /// <summary>
        /// Called during save only after an empty Id has been replaced, so implementations can rely
        /// on entity.Id being set.
        /// </summary>
        public abstract string GetFileNameForEntity(T entity);

        public EntityStore(IFileStore fileStore)
            :this(fileStore, false)
        {
        }

        public EntityStore(IFileStore fileStore, bool syncingDisabled)
        {
            _fileStore = fileStore;
            _syncingDisabled = syncingDisabled;
        }

        /// <summary>
        /// Observable.FromAsync defers each file load until subscription, and Concat runs the loads
        /// one at a time in listing order; files that load as null are dropped.
        /// </summary>
        public virtual async Task<IObservable<T>> LoadAllAsync()
        {
            string storePath = GetStorePath();
            if (!await _fileStore.DirectoryExistsAsync(storePath).ConfigureAwait(false))
                return Observable.Empty<T>();

            IEnumerable<IObservable<T>> result =
                from f in await _fileStore.GetFileNamesAsync(storePath).ConfigureAwait(false)
                select Observable.FromAsync(() => _fileStore.LoadObjectAsync<T>(Path.Combine(storePath, f)));

            return result.Concat().Where(e => e != null);
        }

        /// <summary>
        /// Returns default(T) when the directory or a file matched by the id string is missing; if
        /// several files match, only the first is read.
        /// </summary>
        public virtual async Task<T> LoadAsync(Guid entityId)
        {
            string storePath = GetStorePath();
            if (!await _fileStore.DirectoryExistsAsync(storePath).ConfigureAwait(false))
                return default(T);

            string fileName =
                (await _fileStore.GetFileNamesAsync(storePath, entityId.ToString()).ConfigureAwait(false)).FirstOrDefault();

            if (fileName == null)
                return default(T);

            return await _fileStore.LoadObjectAsync<T>(Path.Combine(storePath, fileName)).ConfigureAwait(false);
        }

        public virtual async Task<IObservable<T>> LoadAsync(Func<T, bool> predicate)
        {
            // Both filters run lazily, per entity, when the returned observable is subscribed.
            return (await LoadAllAsync().ConfigureAwait(false)).Where(e => e != null).Where(predicate);
        }

        public virtual Task<Guid> SaveAsync(T entity)
        {
            return SaveAsync(entity, false);
        }

        /// <summary>
        /// Step order: PreSave, ensure directory, assign an id or clear old files, stamp
        /// LastUpdatedOn, write, record the marker, PostSave.
        /// </summary>
        public virtual async Task<Guid> SaveAsync(T entity, bool doNotStoreSyncRecord)
        {
            await PreSave(entity, doNotStoreSyncRecord).ConfigureAwait(false);

            bool isNew = false;
            string storePath = GetStorePath();
            await _fileStore.CreateDirectoryAsync(storePath).ConfigureAwait(false);
            Guid entityId = entity.Id;
            // An empty Id marks a new entity: a fresh Guid is written back onto it and later
            // selects the Create marker.
            if (entityId == Guid.Empty)
            {
                entityId = Guid.NewGuid();
                entity.Id = entityId;
                isNew = true;
            }
            else
            {
                // Removes any file for this id, which may carry a different name than the one
                // about to be written; passing true suppresses a Delete marker, but the PreDelete
                // and PostDelete hooks still run.
                await DeleteAsync(entityId, true).ConfigureAwait(false);
            }

            string fileName = GetFileNameForEntity(entity);
            string fullFilePath = Path.Combine(storePath, fileName);

            // With doNotStoreSyncRecord set, the entity keeps whatever LastUpdatedOn it arrived
            // with.
            if (!doNotStoreSyncRecord)
            {
                entity.LastUpdatedOn = DateTime.Now;
            }
            await _fileStore.SaveObjectAsync(fullFilePath, entity).ConfigureAwait(false);
            if (!doNotStoreSyncRecord)
            {
                await UpdateSyncRecordAsync(entityId, isNew
                    ? SyncActionEnum.Create
                    : SyncActionEnum.Update).ConfigureAwait(false);
            }

            await PostSave(entity, doNotStoreSyncRecord).ConfigureAwait(false);

            return entityId;
        }

        public virtual Task DeleteAsync(Guid entityId)
        {
            return DeleteAsync(entityId, false);
        }

        /// <summary>
        /// PreDelete runs even when the store directory is absent; in that case the early return
        /// skips the marker and PostDelete.
        /// </summary>
        public virtual async Task DeleteAsync(Guid entityId, bool doNotStoreSyncRecord)
        {
            await PreDelete(entityId, doNotStoreSyncRecord).ConfigureAwait(false);

            if (!await _fileStore.DirectoryExistsAsync(GetStorePath()).ConfigureAwait(false))
                return;

            var filenames = await _fileStore.GetFileNamesAsync(GetStorePath(), entityId.ToString()).ConfigureAwait(false);
            foreach (var filename in filenames)
            {
                await _fileStore.DeleteFileAsync(Path.Combine(GetStorePath(), filename)).ConfigureAwait(false);
            }

            if (!doNotStoreSyncRecord)
            {
                await UpdateSyncRecordAsync(entityId, SyncActionEnum.Delete).ConfigureAwait(false);
            }

            await PostDelete(entityId, doNotStoreSyncRecord).ConfigureAwait(false);
        }

        /// <summary>
        /// Clears only the marker files matched by this id, leaving the entity file in place; does
        /// nothing when the sync directory is absent.
        /// </summary>
        public async Task DeleteSyncRecordsByIdAsync(Guid entityId)
        {
            var syncStorePath = Path.Combine(GetStorePath(), SyncStoreDirName);
            if (!await _fileStore.DirectoryExistsAsync(syncStorePath).ConfigureAwait(false))
                return;

            var filenames = await _fileStore.GetFileNamesAsync(syncStorePath, entityId.ToString()).ConfigureAwait(false);
            foreach (var filename in filenames)
            {
                await _fileStore.DeleteFileAsync(Path.Combine(syncStorePath, filename)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Uses the synchronous file-store calls. An id may have several Delete markers, so ids are
        /// de-duplicated; names whose id cannot be parsed are skipped.
        /// </summary>
        public IObservable<Guid> GetDeleteIdsToSync()
        {
            var syncStorePath = Path.Combine(GetStorePath(), SyncStoreDirName);
            if (!_fileStore.DirectoryExists(syncStorePath))
                return Observable.Empty<Guid>();

            var ids = new List<Guid>();
            var deleteFilenames = _fileStore.GetFileNames(syncStorePath).Where(name => name.Contains("#Delete"));
            foreach (var filename in deleteFilenames)
            {
                Guid? id = FileNameHelper.GetIdFromSyncFileName(filename);
                if (id != null)
                    ids.Add(id.Value);
            }

            return ids.Distinct().ToObservable();
        }

        /// <summary>
        /// Create selects names containing "Create"; any other action value selects names
        /// containing "Update". Each id is loaded once, lazily and in sequence, and an id whose
        /// entity file is gone yields default(T) in the stream.
        /// </summary>
        public IObservable<T> GetCreateOrUpdateEntitiesToSync(SyncActionEnum syncActionEnum)
        {
            var syncStorePath = Path.Combine(GetStorePath(), SyncStoreDirName);
            if (!_fileStore.DirectoryExists(syncStorePath))
                return Observable.Empty<T>();
            
            var filenames =
                _fileStore.GetFileNames(syncStorePath)
                    .Where(name => syncActionEnum == SyncActionEnum.Create
                        ? name.Contains("Create")
                        : name.Contains("Update"));
            var ids = from f in filenames.Distinct()
                      select FileNameHelper.GetIdFromSyncFileName(f);
            
            var result = from id in ids.Distinct()
                         where id != null
                         select Observable.FromAsync(() => LoadAsync(id.Value));

            return result.Concat();
        }

        /// <summary>
        /// ToEnumerable pulls the filtered entities synchronously; each is then removed through
        /// DeleteAsync(Guid), which records a Delete marker.
        /// </summary>
        public virtual async Task DeleteAsync(Func<T, bool> predicate)
        {
            if (!await _fileStore.DirectoryExistsAsync(GetStorePath()).ConfigureAwait(false))
                return;

            var entities = (await LoadAllAsync().ConfigureAwait(false)).Where(predicate).ToEnumerable();

            foreach (T entity in entities)
            {
                await DeleteAsync(entity.Id).ConfigureAwait(false);
            }
        }
        
        /// <summary>
        /// The marker is an empty file whose name combines the current time, the id and the action,
        /// so repeated changes to one id add new markers instead of replacing the old one.
        /// </summary>
        public virtual async Task UpdateSyncRecordAsync(Guid entityId, SyncActionEnum syncAction)
        {
            if (_syncingDisabled)
                return;
            
            var syncStorePath = Path.Combine(GetStorePath(), SyncStoreDirName);
            await _fileStore.CreateDirectoryAsync(syncStorePath).ConfigureAwait(false);

            string fileName = FileNameHelper.GetSyncFileNameForDateGUIDAndAction(DateTime.Now, entityId, syncAction); 
            string fullFilePath = Path.Combine(syncStorePath, fileName);

            await _fileStore.SaveFileAsync(fullFilePath, string.Empty).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null when the sync directory or the LastSyncedOn file does not exist.
        /// </summary>
        public async Task<DateTime?> GetLastSyncedOnAsync()
        {
            var syncStorePath = Path.Combine(GetStorePath(), SyncStoreDirName);
            if (!await _fileStore.DirectoryExistsAsync(syncStorePath).ConfigureAwait(false))
                return null;
            var filenames = await _fileStore.GetFileNamesAsync(syncStorePath, LastSyncedOnFileName).ConfigureAwait(false);
            var filename = filenames.FirstOrDefault();
            if (filename == null)
                return null;

            return await _fileStore.LoadObjectAsync<DateTime?>(Path.Combine(syncStorePath, filename)).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates the sync directory if needed and overwrites the single LastSyncedOn file.
        /// </summary>
        public async Task SaveLastSyncedOnAsync(DateTime lastSyncedOn)
        {
            string syncStorePath = Path.Combine(GetStorePath(), SyncStoreDirName);
            string fullSyncFilePath = Path.Combine(syncStorePath, LastSyncedOnFileName);
            await _fileStore.CreateDirectoryAsync(syncStorePath).ConfigureAwait(false);
            await _fileStore.SaveObjectAsync(fullSyncFilePath, lastSyncedOn).ConfigureAwait(false);
        }

        /// <summary>
        /// Default hooks do nothing and return completed tasks; subclasses override them to act
        /// before or after saves and deletes.
        /// </summary>
        public virtual Task PreSave(T entityToSave, bool doNotStoreSyncRecord)
        {
            return Task.FromResult(true);
        }

        public virtual Task PostSave(T entity, bool doNotStoreSyncRecord)
        {
            return Task.FromResult(true);
        }

        public virtual Task PreDelete(Guid entityId, bool doNotStoreSyncRecord)
        {
            return Task.FromResult(true);
        }

        public virtual Task PostDelete(Guid entityId, bool doNotStoreSyncRecord)
        {
            return Task.FromResult(true);
        }
    }
}
