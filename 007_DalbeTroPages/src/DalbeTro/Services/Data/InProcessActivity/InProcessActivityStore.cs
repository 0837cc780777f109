using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models.InProcessActivity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;

namespace DalbeTro.Services.Data.InProcessActivity
{
    /// <summary>
    /// All in-process activities of one type are kept together in one file. Subclasses may decide which
    /// stored item a save replaces (RemoveExistingItemFromList) and which stored item's
    /// LastSyncedOn a save carries over (GetStoredLastSynced). Deletes waiting to be synced are
    /// empty marker files in SyncStoreDirName, named as the activity stores name them.
    /// </summary>
    public abstract class InProcessActivityStore<T, TB> : IInProcessActivityStore<T, TB> where T : IInProcessActivity<TB> where TB : IActivity
    {
        protected readonly IFileStore FileStore;
        protected readonly string StoreDirName;
        protected readonly string SyncStoreDirName;
        private readonly string _storeFileName;
        private readonly object _lock = new object();

        protected InProcessActivityStore(IFileStore fileStore)
        {
            FileStore = fileStore;
            StoreDirName = Path.Combine("InProcess", typeof(T).Name);
            SyncStoreDirName = Path.Combine(StoreDirName, "RecordsToSync");
            _storeFileName = Path.Combine(StoreDirName, typeof(T).Name + FileNameHelper.FileNameExt);
        }

        /// <summary>
        /// The LastSyncedOn of the stored item that the given item replaces, or null; by default
        /// the stored item with the same id.
        /// </summary>
        protected virtual DateTime? GetStoredLastSynced(T item, IList<T> allInProcessItems)
        {
            return allInProcessItems.FirstOrDefault(ipa => ipa != null && ipa.Id == item.Id)?.LastSyncedOn;
        }

        /// <summary>
        /// Removes the stored items the given item replaces; by default those with the same id.
        /// </summary>
        protected virtual void RemoveExistingItemFromList(IList<T> inputListOfItems, T itemToRemove)
        {
            foreach (var item in inputListOfItems.Where(ipa => ipa != null && ipa.Id == itemToRemove.Id).ToList())
            {
                inputListOfItems.Remove(item);
            }
        }

        /// <summary>
        /// A save from the app marks the item for sending and keeps the LastSyncedOn of the item it
        /// replaces, so the sync knows the server already holds it; a save with
        /// doNotStoreSyncRecord (data from the server) is written as it is.
        /// </summary>
        public void Save(T inProcessActivity, bool doNotStoreSyncRecord = false)
        {
            lock (_lock)
            {
                var items = LoadAll();

                if (!doNotStoreSyncRecord)
                {
                    if (inProcessActivity.Id == Guid.Empty)
                    {
                        inProcessActivity.Id = Guid.NewGuid();
                    }

                    if (inProcessActivity.LastSyncedOn == null)
                    {
                        inProcessActivity.LastSyncedOn = GetStoredLastSynced(inProcessActivity, items);
                    }

                    inProcessActivity.LastUpdatedOn = DateTime.Now;
                    inProcessActivity.SendToServer = true;
                }

                RemoveExistingItemFromList(items, inProcessActivity);
                items.Add(inProcessActivity);

                WriteAll(items);
            }
        }

        public IList<T> LoadAll()
        {
            lock (_lock)
            {
                if (!FileStore.DirectoryExists(StoreDirName) || !FileStore.FileExists(_storeFileName))
                {
                    return new List<T>();
                }

                return FileStore.LoadObject<List<T>>(_storeFileName) ?? new List<T>();
            }
        }

        /// <summary>
        /// Removes the stored item the given one stands for; unless doNotStoreSyncRecord is set, a
        /// Delete marker is left for the sync when the server has seen the item. True when an item
        /// was removed.
        /// </summary>
        public bool Delete(T activity, bool doNotStoreSyncRecord = false)
        {
            lock (_lock)
            {
                var items = LoadAll();
                var countBefore = items.Count;

                RemoveExistingItemFromList(items, activity);

                var removed = items.Count != countBefore;

                if (removed)
                {
                    WriteAll(items);
                }

                if (!doNotStoreSyncRecord && activity.LastSyncedOn != null)
                {
                    if (!FileStore.DirectoryExists(SyncStoreDirName))
                    {
                        FileStore.CreateDirectory(SyncStoreDirName);
                    }

                    FileStore.SaveFile(Path.Combine(SyncStoreDirName, FileNameHelper.GetSyncFileNameForDateGUIDAndAction(DateTime.Now, activity.Id, SyncActionEnum.Delete)), "");
                }

                return removed;
            }
        }

        public List<Guid> GetDeleteActivityIdsToSync()
        {
            if (!FileStore.DirectoryExists(SyncStoreDirName))
            {
                return null;
            }

            return FileStore.GetFileNames(SyncStoreDirName, null)
                            .Where(name => name.Contains("#Delete"))
                            .Select(FileNameHelper.GetIdFromSyncFileName)
                            .Where(id => id != null)
                            .Select(id => id.Value)
                            .Distinct()
                            .ToList();
        }

        public bool DeleteSyncRecordsById(Guid id)
        {
            if (!FileStore.DirectoryExists(SyncStoreDirName))
            {
                return true;
            }

            var result = false;

            foreach (var fileName in FileStore.GetFileNames(SyncStoreDirName, id.ToString()).ToList())
            {
                FileStore.DeleteFile(Path.Combine(SyncStoreDirName, fileName));
                result = true;
            }

            return result;
        }

        private void WriteAll(IList<T> items)
        {
            if (!FileStore.DirectoryExists(StoreDirName))
            {
                FileStore.CreateDirectory(StoreDirName);
            }

            FileStore.SaveObject(_storeFileName, items.ToList());
        }
    }
}
