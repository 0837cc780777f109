using System;
using System.IO;
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;

using Funq;

using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.Activity;

namespace DalbeTro.Services.Data.Activity
{
    /// <summary>
    /// Activities live under family id, then the base directory, with sync markers in a
    /// RecordsToSync subfolder.
    /// </summary>
    public class FamilyActivityStore<T> : ActivityStore<T>, IFamilyActivityStore<T>, IActivityStore<T>  where T : IFamilyActivity
    {
        private Guid _familyId;

        public FamilyActivityStore(string storeDirName, Guid familyId, IFileStore fileStore)
            : base(storeDirName, fileStore)
        {
            _familyId = familyId;
        }

        protected override void UpdateStorePath()
        {
            StoreDirName = "";

            // An empty Guid stands for no family given and switches to the selected family.
            if (_familyId != default(Guid))
            {
                StoreDirName = Path.Combine(_familyId.ToString(), BaseStoreDirName);
            }
            else
            {
                try
                {
                    // WARNING - this should only happen in apps without online support for multiple families
                    // if this happens in an app with online support, then someone forgot to pass in ids 
                    // when creating an activity store
                    StoreDirName = Path.Combine(GlobalSettings.AppSettings.SelectedFamily.FamilyId.ToString(), BaseStoreDirName);
                }
                catch
                {
                    // WARNING - this should only happen in apps without online support for multiple families
                    // if this happens in an app with online support, then someone forgot to pass in ids 
                    // when creating an activity store

                    // The import export requires this resolution.
                    StoreDirName = BaseStoreDirName;
                }
            }

            SyncStoreDirName = Path.Combine(StoreDirName, "RecordsToSync");
        }
    }
}
