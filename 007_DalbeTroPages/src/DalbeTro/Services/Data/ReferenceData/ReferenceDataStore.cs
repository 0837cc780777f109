using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Contracts.Models.ReferenceData;
using FenraVel.Contracts.Services.Stores.ReferenceData;

namespace DalbeTro.Services.Data.ReferenceData
{
    /// <summary>
    /// Reference data items (the pick lists) are stored one file each, named by id, in a folder
    /// named after the type.
    /// </summary>
    public class ReferenceDataStore<T> : IReferenceDataStore<T> where T : IReferenceData
    {
        protected readonly IFileStore FileStore;
        protected readonly string StoreDirName;

        public ReferenceDataStore(IFileStore fileStore)
        {
            FileStore = fileStore;
            StoreDirName = Path.Combine("ReferenceData", typeof(T).Name);
        }

        /// <summary>
        /// An item with an empty id is stored as a new item under a new id; otherwise it replaces
        /// the stored item of that id.
        /// </summary>
        public Guid SaveItem(T referenceDataItem)
        {
            if (!FileStore.DirectoryExists(StoreDirName))
            {
                FileStore.CreateDirectory(StoreDirName);
            }

            if (referenceDataItem.Id == Guid.Empty)
            {
                referenceDataItem.Id = Guid.NewGuid();
            }

            FileStore.SaveObject(Path.Combine(StoreDirName, FileNameHelper.GetFileNameForGuid(referenceDataItem.Id)), referenceDataItem);

            return referenceDataItem.Id;
        }

        public ObservableCollection<T> LoadAll()
        {
            if (!FileStore.DirectoryExists(StoreDirName))
            {
                return new ObservableCollection<T>();
            }

            var items = FileStore.GetFileNames(StoreDirName, null)
                                 .Select(f => FileStore.LoadObject<T>(Path.Combine(StoreDirName, f)))
                                 .Where(i => i != null);

            return new ObservableCollection<T>(items);
        }

        /// <summary>
        /// True when a stored item of that id was deleted.
        /// </summary>
        public bool DeleteItemById(Guid id)
        {
            if (!FileStore.DirectoryExists(StoreDirName))
            {
                return false;
            }

            var result = false;

            foreach (var fileName in FileStore.GetFileNames(StoreDirName, id.ToString()).ToList())
            {
                FileStore.DeleteFile(Path.Combine(StoreDirName, fileName));
                result = true;
            }

            return result;
        }
    }
}
