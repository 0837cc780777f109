/*
 * Keeps user activities directly in the constructor's directory, with sync markers in its
 * RecordsToSync subfolder. No family or child id enters the path, so it stays the same across
 * calls.
 */
using System.IO;

using Funq;

using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.Activity;

namespace DalbeTro.Services.Data.Activity
{
    public class UserActivityStore<T> : ActivityStore<T>, IUserActivityStore<T>, IActivityStore<T> where T : IUserActivity
    {
        public UserActivityStore(string storeDirName, IFileStore fileStore)
            : base(storeDirName, fileStore)
        {
        }

        protected override void UpdateStorePath()
        {
            StoreDirName = BaseStoreDirName;

            SyncStoreDirName = Path.Combine(StoreDirName, "RecordsToSync");
        }
    }
}
