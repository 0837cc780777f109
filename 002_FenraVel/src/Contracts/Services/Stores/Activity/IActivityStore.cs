/*
 * Synchronous store for one activity type: save, delete, and load by id, latest, filter or date
 * range, plus sync bookkeeping, counts and occurrence bounds.
 */
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Models.Activity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FenraVel.Contracts.Services.Stores.Activity
{
    public interface IActivityStore<T> where T : IActivity
    {
        /// <summary>
        /// doNotStoreSyncRecord defaults to false on both saves and deletes, so callers pass true
        /// only to skip the sync record.
        /// </summary>
        Guid SaveActivity(T activity, bool doNotStoreSyncRecord = false);
        bool DeleteActivityById(Guid id, bool doNotStoreSyncRecord = false);

        T LoadActivity(Guid id);
        T LoadMostRecentActivity();

        T LoadMostRecentActivityWithFilter(
            Func<T, bool> filter);

        /// <summary>
        /// Date ranges come back either as an ObservableCollection or, in the next method, as an
        /// IObservable stream.
        /// </summary>
        ObservableCollection<T> LoadActivityByDateRange(DateTime startDate, DateTime endDate);

        IObservable<T> LoadActivitiesByDateRange(DateTime startDate, DateTime endDate);
        IObservable<T> LoadAllActivities();

        IList<T> GetCreateOrUpdateActivitiesToSync(SyncActionEnum syncActionEnum);
            
        List<Guid> GetDeleteActivityIdsToSync();

        void CreateSyncRecordsForAll();

        bool DeleteSyncRecordsById(Guid id);

        int GetActivityCount();

        /// <summary>
        /// First and last occurrence are nullable, as is LastSyncedOn.
        /// </summary>
        DateTime? GetFirstOccurrence();

        DateTime? GetLastOccurrence();

        DateTime? LastSyncedOn { get; set; }
    }
}
