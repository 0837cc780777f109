/*
 * Keeps each activity as one serialized object file in a directory reached through IFileStore, and
 * records pending sync work as empty marker files in a sync subdirectory. Subclasses supply both
 * directories in UpdateStorePath, and every public member calls it first, so a path that changes
 * between calls is picked up. SaveActivity and DeleteActivityById write Create, Update or Delete
 * markers whose names carry the current time, the id and the action. The sync getters later parse
 * those names back into ids. Activity file names start with the occurred date, so sorting names
 * stands in for sorting by date, and date ranges are filtered by parsing names without loading
 * files. LastSyncedOn is a DateTime serialized as XML in the sync directory and cached per
 * directory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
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
    /// Subclasses choose only the directory layout, through UpdateStorePath; all reading, writing
    /// and sync bookkeeping lives here and works for any T that is an IActivity.
    /// </summary>
    public abstract class ActivityStore<T> : IActivityStore<T> where T : IActivity
    {
        protected readonly IFileStore FileStore;
        /// <summary>
        /// StoreDirName and SyncStoreDirName are only valid after UpdateStorePath has run; every
        /// public member sets them again at its start.
        /// </summary>
        protected string StoreDirName;
        protected string SyncStoreDirName;
        /// <summary>
        /// The constructor's directory name, which subclasses combine with other path parts to
        /// build StoreDirName.
        /// </summary>
        internal readonly string BaseStoreDirName;

        /// <summary>
        /// The cached LastSyncedOn value and the sync directory it was read from, so a cached value
        /// from one directory is never returned for another.
        /// </summary>
        private DateTime? _lastSyncedOn = null;
        private string _lastSyncedOnDirName = null;
        
        public ActivityStore(string storeDirName, IFileStore fileStore)
        {
            FileStore = fileStore;
            BaseStoreDirName = storeDirName;
        }

        /// <summary>
        /// Must set both StoreDirName and SyncStoreDirName, because UpdateSyncRecord and the sync
        /// getters use the latter without recomputing it.
        /// </summary>
        protected abstract void UpdateStorePath();

        /// <summary>
        /// Writes the activity under a name made of its OccurredDate and id; any earlier file of the
        /// same id is removed first, since a changed date gives the file a new name. An empty id is
        /// replaced by a new one and the save is queued as a Create, otherwise as an Update when a
        /// file of that id was already stored.
        /// </summary>
        public Guid SaveActivity(T activity, bool doNotStoreSyncRecord = false)
        {
            UpdateStorePath();

            if (!FileStore.DirectoryExists(StoreDirName))
            {
                FileStore.CreateDirectory(StoreDirName);
            }

            if (activity.Id == Guid.Empty)
            {
                activity.Id = Guid.NewGuid();
            }

            // Every file matching the id is collected before the new one is written. Their count
            // decides Create or Update, and deleting them leaves only the newly saved file for
            // this id, even when OccurredDate, and so the name, has changed.
            var existingFileNames = FileStore.GetFileNames(StoreDirName, activity.Id.ToString()).ToList();

            foreach (var fileName in existingFileNames)
            {
                FileStore.DeleteFile(Path.Combine(StoreDirName, fileName));
            }

            // With doNotStoreSyncRecord set, the stored LastUpdatedOn is kept and no marker is
            // written, so the write does not come back as pending sync work.
            if (!doNotStoreSyncRecord)
            {
                // Data written from the server keeps its own LastUpdatedOn.
                activity.LastUpdatedOn = DateTime.Now;
            }

            FileStore.SaveObject(Path.Combine(StoreDirName, FileNameHelper.GetFileNameForDateAndGUID(activity.OccurredDate, activity.Id)), activity);

            if (!doNotStoreSyncRecord)
            {
                // For example, the first save of a new activity finds no files and queues Create,
                // and saving it again finds one file and queues Update. Both markers then remain
                // until DeleteSyncRecordsById clears them.
                UpdateSyncRecord(activity.Id, existingFileNames.Count > 0 ? SyncActionEnum.Update : SyncActionEnum.Create);
            }

            return activity.Id;
        }

        /// <summary>
        /// Returns true when the store directory is missing, in which case no Delete marker is
        /// written. It also returns true when at least one matching file was removed. It returns
        /// false when the directory exists but nothing matched, yet the Delete marker is still
        /// written in that case.
        /// </summary>
        public bool DeleteActivityById(Guid id, bool doNotStoreSyncRecord = false)
        {
            UpdateStorePath();

            if(!FileStore.DirectoryExists(StoreDirName))
            {
                return true; // doesn't exist
            }

            var result = false;

            foreach (var fileName in FileStore.GetFileNames(StoreDirName, id.ToString()))
            {
                FileStore.DeleteFile(Path.Combine(StoreDirName, fileName));

                // The flag is only set once, and the loop keeps going so that every file matching
                // the id is removed.
                if (!result)
                {
                    result = true;
                }
            }

            if (!doNotStoreSyncRecord)
            {
                UpdateSyncRecord(id, SyncActionEnum.Delete);
            }

            return result;
        }

        /// <summary>
        /// Relies on the caller having run UpdateStorePath. The empty file's name alone carries the
        /// time, id and action. Any exception from building the name or saving the file is caught
        /// here, so a save or delete still completes without its marker.
        /// </summary>
        internal void UpdateSyncRecord(Guid id, SyncActionEnum syncActionEnum)
        {
            // must be done or will not create the file
            if (!FileStore.DirectoryExists(SyncStoreDirName))
            {
                FileStore.CreateDirectory(SyncStoreDirName);
            }

            try
            {
                var fileName = FileNameHelper.GetSyncFileNameForDateGUIDAndAction(DateTime.Now, id, syncActionEnum);
                FileStore.SaveFile(Path.Combine(SyncStoreDirName, fileName), "");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns an empty list for any action other than Create or Update, and null when the sync
        /// directory is missing. Otherwise it returns the loaded activities for ids with a marker
        /// of that action, leaving out ids whose activity file no longer loads.
        /// </summary>
        public IList<T> GetCreateOrUpdateActivitiesToSync(SyncActionEnum syncActionEnum)
        {
            var activitiesToSync = new List<T>();

            if (syncActionEnum != SyncActionEnum.Create && syncActionEnum != SyncActionEnum.Update)
            {
                return activitiesToSync;
            }

            UpdateStorePath();


            if (!FileStore.DirectoryExists(SyncStoreDirName))
            {
                return null;
            }

            // A marker is matched when its name contains the action's enum name. The first
            // Distinct removes repeated names and the second removes repeated ids, so an activity
            // saved three times is loaded once. Names that do not parse give null ids, which are
            // skipped below.
            var idsToSync = FileStore.GetFileNames(SyncStoreDirName, null)
                                     .Where(name => syncActionEnum == SyncActionEnum.Create ? name.Contains(SyncActionEnum.Create.ToString()) : name.Contains(SyncActionEnum.Update.ToString()))
                                     .Distinct()
                                     .Select(f => FileNameHelper.GetIdFromSyncFileName(f))
                                     .Distinct();

            foreach (var id in idsToSync)
            {
                if (id != null)
                {
                    var activity = LoadActivity(id.Value);

                    if (activity != null)
                    {
                        activitiesToSync.Add(activity);
                    }
                }
            }

            return activitiesToSync;
        }

        /// <summary>
        /// Returns null when the sync directory is missing, otherwise the distinct ids taken from
        /// names containing "#Delete". Activity files are not consulted, since deleted activities
        /// no longer have one.
        /// </summary>
        public List<Guid> GetDeleteActivityIdsToSync()
        {
            var idsToDelete = new List<Guid>();

            UpdateStorePath();


            if (!FileStore.DirectoryExists(SyncStoreDirName))
            {
                return null;
            }

            var filenamesToDelete = FileStore.GetFileNames(SyncStoreDirName, null).Where(name => name.Contains("#Delete"));

            foreach (var fileName in filenamesToDelete)
            {
                var id = FileNameHelper.GetIdFromSyncFileName(fileName);

                if (id != null)
                {
                    idsToDelete.Add(id.Value);
                }
            }

            return idsToDelete.Distinct().ToList();
        }

        /// <summary>
        /// Queues a Create marker for every stored file whose name yields an id; for example, three
        /// stored activities give three markers. UpdateSyncRecord creates the sync directory if
        /// needed.
        /// </summary>
        public void CreateSyncRecordsForAll()
        {
            UpdateStorePath();

            if (!FileStore.DirectoryExists(StoreDirName))
            {
                return; // if it does not exist there is nothing to do as there are no activities for the given store
            }
            var activityIdsToSync = FileStore.GetFileNames(StoreDirName, null)
                                          .Select(f => FileNameHelper.GetIdFromFileName(f))
                                          .Where(i => i.HasValue);

            foreach (var id in activityIdsToSync)
            {
                var idToSave = id.Value;
                UpdateSyncRecord(idToSave, SyncActionEnum.Create);
            }
        }

        /// <summary>
        /// Removes every marker matching the id, whatever its action. Returns true when the sync
        /// directory is missing, false when it exists and nothing matched.
        /// </summary>
        public bool DeleteSyncRecordsById(Guid id)
        {
            UpdateStorePath();

            var result = false;

            if (!FileStore.DirectoryExists(SyncStoreDirName))
            {
                return true; // doesn't exist
            }

            foreach (var fileName in FileStore.GetFileNames(SyncStoreDirName, id.ToString()))
            {
                FileStore.DeleteFile(Path.Combine(SyncStoreDirName, fileName));

                if (!result)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Cached per sync directory after the first successful read and not reloaded from disk, so a change to the
        /// file made outside the setter is not seen.
        /// </summary>
        public DateTime? LastSyncedOn
        {
            get
            {
                UpdateStorePath();
                // A change of sync directory drops the cached value, so a value read for one
                // directory is not returned for another.
                if (_lastSyncedOnDirName != SyncStoreDirName)
                {
                    _lastSyncedOn = null;
                    _lastSyncedOnDirName = SyncStoreDirName;
                }
                // A null cache means either not yet read, or read and found missing, empty or
                // unparsable, so those cases go back to the file on every get.
                if (_lastSyncedOn == null)
                {
                    if (FileStore.DirectoryExists(SyncStoreDirName))
                    {
                        if (FileStore.GetFileNames(Path.Combine(SyncStoreDirName), "LastSyncedOn.xml").FirstOrDefault() != null)
                        {
                            var fileStoreValue = FileStore.LoadFile(Path.Combine(SyncStoreDirName, "LastSyncedOn.xml"));

                            if (!string.IsNullOrWhiteSpace(fileStoreValue))
                            {
                                var serializer = new XmlSerializer(typeof(DateTime));

                                using (TextReader reader = new StringReader(fileStoreValue))
                                {
                                    try
                                    {
                                        _lastSyncedOn = (DateTime?)serializer.Deserialize(reader);
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalServices.Analytics.TrackError(ex, "FileBeingLoaded", Path.Combine(SyncStoreDirName, "LastSyncedOn.xml"), false);
                                    }
                                }
                            }
                            else
                            {
                                GlobalServices.Analytics.TrackError(new NotSupportedException("Unable to deserialize an empty string."), "FileBeingLoaded", Path.Combine(SyncStoreDirName, "LastSyncedOn.xml"), false);
                            }
                        }
                    }
                }

                return _lastSyncedOn;
            }

            // Overwrites the file with the XML-serialized value. The cache is updated only after
            // SaveFile returns, so a failed save leaves the old cached value.
            set
            {
                UpdateStorePath();

                if (!FileStore.DirectoryExists(SyncStoreDirName))
                {
                    FileStore.CreateDirectory(SyncStoreDirName);
                }

                var serializer = new XmlSerializer(typeof(DateTime));

                var sb = new System.Text.StringBuilder();

                using (TextWriter writer = new StringWriter(sb))
                {
                    serializer.Serialize(writer, value);

                    FileStore.SaveFile(Path.Combine(SyncStoreDirName, "LastSyncedOn.xml"), sb.ToString());
                }

                _lastSyncedOn = value;
                _lastSyncedOnDirName = SyncStoreDirName;
            }
        }

        /// <summary>
        /// Scans every name in the store and loads the first one containing the id's string form,
        /// or returns default(T) when none does. Path.GetFileName drops any directory part from the
        /// listed name.
        /// </summary>
        public T LoadActivity(Guid id)
        {
            UpdateStorePath();

            if (!FileStore.DirectoryExists(StoreDirName))
            {
                return default(T);
            }

            foreach (var fileName in FileStore.GetFileNames(StoreDirName, null))
            {
                if (fileName.Contains(id.ToString()))
                {
                    return FileStore.LoadObject<T>(Path.Combine(StoreDirName, Path.GetFileName(fileName)));
                }
            }

            return default(T);
        }

        public T LoadMostRecentActivity()
        {
            UpdateStorePath();


            if (!FileStore.DirectoryExists(StoreDirName))
            {
                return default(T);
            }

            // Names are sorted descending and the first is taken as the newest, relying on names
            // starting with the occurred date.
            var fileName = FileStore.GetFileNames(StoreDirName, null).OrderByDescending(f => f).FirstOrDefault();

            if (fileName == null)
            {
                return default(T);
            }

            return FileStore.LoadObject<T>(Path.Combine(StoreDirName, fileName));
        }

        /// <summary>
        /// Loads files newest first, one at a time, until one is non-null and passes the filter. If
        /// none passes, every file has been loaded and default(T) is returned.
        /// </summary>
        public T LoadMostRecentActivityWithFilter(Func<T, bool> filter)
        {
            UpdateStorePath();

            if (!FileStore.DirectoryExists(StoreDirName))
            {
                // No activities to filter. Return default
                return default(T);
            }

            var fileNameList = FileStore.GetFileNames(StoreDirName, null).OrderByDescending(f => f).ToList();

            if (fileNameList.Count <= 0)
            {
                // No activities to filter. Return default
                
                return default(T);
            }
            
            foreach (var fileName in fileNameList)
            {
                var activity = FileStore.LoadObject<T>(Path.Combine(StoreDirName, fileName));

                if (activity == null)
                {
                    continue;
                }

                if (!filter(activity))
                {
                    continue;
                }

                return activity;
            }

            // All activities failed to meet the filter criteria
            return default(T);
        }
        public IObservable<T> LoadActivitiesByDateRange(DateTime startDate, DateTime endDate)
        {
            // Defer puts off resolving the path and listing files until subscription, and each
            // subscription reads the directory again.
            return Observable.Defer(() =>
            {
                UpdateStorePath();

                if (!FileStore.DirectoryExists(StoreDirName))
                {
                    return Observable.Empty<T>();
                }

                return FileStore.GetFileNames(StoreDirName, null)
                                              .Where(f => FileNameHelper.GetDateTimeFromFileName(f) >= startDate && FileNameHelper.GetDateTimeFromFileName(f) <= endDate)
                                              .Select(f => LoadActivityFromFileNameInternal(f))
                                              .Where(a => a != null)
                                              .ToObservable();
            });
        }

        /// <summary>
        /// Like LoadActivitiesByDateRange without the date filter: files are listed and loaded at
        /// each subscription, and null loads are dropped.
        /// </summary>
        public IObservable<T> LoadAllActivities()
        {
            return Observable.Defer(() =>
            {
                UpdateStorePath();

                if(!FileStore.DirectoryExists(StoreDirName))
                {
                    return Observable.Empty<T>();
                }

                return FileStore.GetFileNames(StoreDirName, null)
                                              .Select(f => LoadActivityFromFileNameInternal(f))
                                              .Where(a => a != null)
                                              .ToObservable();
            });
        }

        /// <summary>
        /// Counts every file name in the store directory without loading any of them.
        /// </summary>
        public int GetActivityCount()
        {
            UpdateStorePath();

            if(!FileStore.DirectoryExists(StoreDirName))
            {
                return 0;
            }

            return FileStore.GetFileNames(StoreDirName, null).Count();
        }

        /// <summary>
        /// Returns the date parsed from the lowest-sorting name, taken as the oldest activity, or
        /// null when there are no files.
        /// </summary>
        public DateTime? GetFirstOccurrence()
        {
            UpdateStorePath();

            if (!FileStore.DirectoryExists(StoreDirName))
            {
                return null;
            }

            var fileName = FileStore.GetFileNames(StoreDirName, null).OrderBy(f => f).FirstOrDefault();

            if (fileName == null)
            {
                return null;
            }

            return FileNameHelper.GetDateTimeFromFileName(fileName);
        }

        /// <summary>
        /// Returns the date parsed from the highest-sorting name, taken as the newest activity, or
        /// null when there are no files.
        /// </summary>
        public DateTime? GetLastOccurrence()
        {
            UpdateStorePath();

            if (!FileStore.DirectoryExists(StoreDirName))
            {
                return null;
            }

            var fileName = FileStore.GetFileNames(StoreDirName, null).OrderByDescending(f => f).FirstOrDefault();

            if (fileName == null)
            {
                return null;
            }

            return FileNameHelper.GetDateTimeFromFileName(fileName);
        }

        /// <summary>
        /// Shared loader for the observable queries; the name is resolved against StoreDirName as
        /// set when the query runs.
        /// </summary>
        private T LoadActivityFromFileNameInternal(string fileName)
        {
            return FileStore.LoadObject<T>(Path.Combine(StoreDirName, fileName));
        }

        /// <summary>
        /// Eager form of LoadActivitiesByDateRange, with both ends of the range inclusive. It
        /// returns an empty collection, never null, when the directory is missing.
        /// </summary>
        public ObservableCollection<T> LoadActivityByDateRange(DateTime startDate, DateTime endDate)
        {
            UpdateStorePath();

            if(!FileStore.DirectoryExists(StoreDirName))
            {
                return new ObservableCollection<T>();
            }

            var results = new ObservableCollection<T>();

            var fileNames = FileStore.GetFileNames(StoreDirName, null)
                                     .Where(f => FileNameHelper.GetDateTimeFromFileName(f) >= startDate && FileNameHelper.GetDateTimeFromFileName(f) <= endDate)
                                     .ToList();

            foreach (var fileName in fileNames)
            {
                var activity = FileStore.LoadObject<T>(Path.Combine(StoreDirName, fileName));

                if (activity != null)
                {
                    results.Add(activity);
                }
            }

            return results;
        }
    }
}
