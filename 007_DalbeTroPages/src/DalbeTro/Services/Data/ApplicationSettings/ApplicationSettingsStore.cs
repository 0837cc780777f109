/*
 * Stores each setting as one serialized object in the fixed Settings directory, in a file named by
 * the key plus FileNameHelper's extension. Loading returns default(T) when the directory or file
 * is missing. Saving runs on a worker task, and saving null deletes the key's file instead.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Common.Services;

namespace DalbeTro.Services.Data.ApplicationSettings
{
    public class ApplicationSettingsStore : IApplicationSettingsStore
    {
        protected readonly IFileStore FileStore;
        protected readonly string StoreDirName;

        public ApplicationSettingsStore(IFileStore fileStore)
        {
            FileStore = fileStore;
            StoreDirName = "Settings";
        }

        /// <summary>
        /// No exception is caught here, so a failure while loading reaches the caller.
        /// </summary>
        public T LoadSettings<T>(string key)
        {
            var result = default(T);

            var fileNameWithPath = Path.Combine(StoreDirName, key + FileNameHelper.FileNameExt);

            if (FileStore.DirectoryExists(StoreDirName) && FileStore.FileExists(fileNameWithPath, false))
            {
                result = FileStore.LoadObject<T>(fileNameWithPath);
            }

            return result;
        }

        public Task SaveSettings<T>(string key, T itemsToSave)
        {
            return Task.Run(() =>
            {
                try
                {
                    // Null means removal, so a later LoadSettings for this key returns default(T).
                    if(itemsToSave == null)
                    {
                        RemoveSetting(key);
                        return;
                    }

                    if (!FileStore.DirectoryExists(StoreDirName))
                    {
                        FileStore.CreateDirectory(StoreDirName);
                    }

                    var fileNameWithPath = Path.Combine(StoreDirName, key + FileNameHelper.FileNameExt);

                    FileStore.SaveObject(fileNameWithPath, itemsToSave);
                }
                catch (Exception ex)
                {
                    // The error is reported to analytics when analytics is set, then rethrown, so
                    // the returned task ends faulted.
                    GlobalServices.Analytics?.TrackError(ex, nameof(key), key, true);
                    GlobalServices.Analytics?.TrackKnownErrorEvent("AppSettingsStore.SaveSettings", ex);
                    throw;
                }
            });
        }

        private void RemoveSetting(string key)
        {
            // The lock covers removals only; saves and loads run outside it.
            lock (this)
            {
                if (!FileStore.DirectoryExists(StoreDirName))
                {
                    return;
                }

                var fileNameWithPath = Path.Combine(StoreDirName, key + FileNameHelper.FileNameExt);

                if (FileStore.FileExists(fileNameWithPath, false))
                {
                    FileStore.DeleteFile(fileNameWithPath);
                }
            }
        }
    }
}
