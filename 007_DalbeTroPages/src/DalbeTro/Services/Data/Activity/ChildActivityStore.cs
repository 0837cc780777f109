using System;
using System.IO;

using Funq;

using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Setting.DataStore;

namespace DalbeTro.Services.Data.Activity
{
    /// <summary>
    /// Activities live under family id, then child id, then the base directory, and sync markers
    /// sit in a RecordsToSync subfolder of that path.
    /// </summary>
    public class ChildActivityStore<T> : ActivityStore<T>, IChildActivityStore<T>, IActivityStore<T>  where T : IChildActivity
    {
        private readonly ChildActivityStoreSettings _settings;
        private Guid? _familyId = null;
        private Guid? _childId = null;

        public ChildActivityStore(string storeDirName, ChildActivityStoreSettings settings, IFileStore fileStore) 
            : base(storeDirName, fileStore)
        {
            // The ids are copied once at construction, so later changes to the settings object do
            // not move the store.
            _settings = settings;
            _familyId = settings.FamilyId;
            _childId = settings.ChildId;
        }

        protected override void UpdateStorePath()
        {
            StoreDirName = "";

            if (_familyId != null && _childId != null)
            {
                // Both ids must be given; if either is null the path falls back to the selected
                // family and child.
                StoreDirName = Path.Combine(_familyId.ToString(), _childId.ToString(), BaseStoreDirName);
            }
            else
            {
                try
                {
                    // WARNING - this should only happen in apps without online support for multiple families
                    // if this happens in an app with online support, then someone forgot to pass in ids 
                    // when creating an activity store
                    //
                    // The import and export methods require this resolution.
                    StoreDirName = Path.Combine(GlobalSettings.AppSettings.SelectedFamily.FamilyId.ToString(), GlobalSettings.AppSettings.SelectedChild.ChildId.ToString(), BaseStoreDirName);
                }
                catch
                {
                    // WARNING - this should only happen in apps without online support for multiple families
                    // if this happens in an app with online support, then someone forgot to pass in ids 
                    // when creating an activity store

                    // The import and export methods require this resolution.
                    StoreDirName = BaseStoreDirName;
                }
            }

            SyncStoreDirName = Path.Combine(StoreDirName, "RecordsToSync");
        }
    }
}
