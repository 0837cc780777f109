using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.ReferenceData;
using FenraVel.Contracts.Services.Stores.ReferenceData;

namespace DalbeTro.Services.Data.ReferenceData
{
    /// <summary>
    /// Reference data items (the pick lists) belong to a family: they are stored one file each,
    /// named by id, in a folder named after the type under the selected family's folder.
    /// </summary>
    public class ReferenceDataStore<T> : IReferenceDataStore<T> where T : IReferenceData
    {
        protected readonly IFileStore FileStore;

        public ReferenceDataStore(IFileStore fileStore)
        {
            FileStore = fileStore;
        }

        /// <summary>
        /// Follows the selected family, so it is worked out on every call.
        /// </summary>
        protected string StoreDirName
        {
            get
            {
                var familyId = GlobalSettings.AppSettings?.SelectedFamily?.FamilyId;
                var dirName = Path.Combine("ReferenceData", typeof(T).Name);

                return familyId == null ? dirName : Path.Combine(familyId.ToString(), dirName);
            }
        }

        /// <summary>
        /// An item with an empty id is stored as a new item under a new id; otherwise it replaces
        /// the stored item of that id.
        /// </summary>
        public Guid SaveItem(T referenceDataItem)
        {
            var storeDirName = StoreDirName;

            if (!FileStore.DirectoryExists(storeDirName))
            {
                FileStore.CreateDirectory(storeDirName);
            }

            if (referenceDataItem.Id == Guid.Empty)
            {
                referenceDataItem.Id = Guid.NewGuid();
            }

            FileStore.SaveObject(Path.Combine(storeDirName, FileNameHelper.GetFileNameForGuid(referenceDataItem.Id)), referenceDataItem);

            return referenceDataItem.Id;
        }

        public ObservableCollection<T> LoadAll()
        {
            var storeDirName = StoreDirName;

            if (!FileStore.DirectoryExists(storeDirName))
            {
                return new ObservableCollection<T>();
            }

            var items = FileStore.GetFileNames(storeDirName, null)
                                 .Select(f => FileStore.LoadObject<T>(Path.Combine(storeDirName, f)))
                                 .Where(i => i != null);

            return new ObservableCollection<T>(items);
        }

        /// <summary>
        /// True when a stored item of that id was deleted.
        /// </summary>
        public bool DeleteItemById(Guid id)
        {
            var storeDirName = StoreDirName;

            if (!FileStore.DirectoryExists(storeDirName))
            {
                return false;
            }

            var result = false;

            foreach (var fileName in FileStore.GetFileNames(storeDirName, id.ToString()).ToList())
            {
                FileStore.DeleteFile(Path.Combine(storeDirName, fileName));
                result = true;
            }

            return result;
        }
    }
}
