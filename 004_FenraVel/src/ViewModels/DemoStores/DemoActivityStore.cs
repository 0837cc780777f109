using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.Activity;
using System.Reactive.Linq;
using System.Reflection;

namespace FenraVel.ViewModels.DemoStores
{
    /// <summary>
    /// <see cref="IActivityStore{T}" />
    /// </summary>
    /// <typeparam name="T">Activity type (eg; Diaper)</typeparam>
    public class DemoActivityStore<T> : IActivityStore<T> where T : IActivity
    {

        /// <summary>
        /// List of -all- activities of a particular type.
        /// </summary>
        List<T> _allItems = new List<T>();

        /// <summary>
        /// Internal filtered const of T for current child.
        /// </summary>
        List<T> _filteredItems
        {
            get
            {
                // Only types that have a ChildId property are narrowed to the selected child;
                // others return every stored item.
                if (typeof (T).GetRuntimeProperties().Any((PropertyInfo p) => p.Name.Equals("ChildId")))
                {
                    var childId = GlobalSettings.AppSettings.SelectedChild.ChildId;
                    // The property check is by name, so the cast to IChildActivity throws if a
                    // type has ChildId without implementing that interface.
                    return _allItems.Where(i => ((IChildActivity)i).ChildId == childId).ToList();
                }

                return _allItems;
            }
        }

        #region Save

        /// <summary>
        ///     Saves an activity while returning the assigned identifier.
        /// </summary>
        public Guid SaveActivity(T activity, bool doNotStoreSyncRecord = false)
        {
            // Saving an existing activity replaces it: the old entry is removed and the activity
            // gets a new Id and CreatedDate, so callers must use the returned Id.
            if (activity.Id != Guid.Empty)
            {
                DeleteActivityById(activity.Id);
            }
            activity.Id = Guid.NewGuid();
            activity.CreatedDate = DateTime.Now;
            _allItems.Add(activity);
            return activity.Id;
        }

        #endregion

        #region Delete

        /// <summary>
        ///     Delete an activity by its identifier.
        /// </summary>
        public bool DeleteActivityById(Guid id, bool doNotStoreSyncRecord = false)
        {
            // Searches all items, not only the selected child's.
            var itemToRemove = _allItems.FirstOrDefault(i => i.Id == id);

            if (itemToRemove == null)
            {
                return false;
            }

            _allItems.Remove(itemToRemove);
            return true;
        }

        #endregion

        #region Sync

        /// <summary>
        ///     Gets a list of activities from the Sync table along with the corresponding activity from the Activity table.
        ///     If the corresponding activity does not exist then it is excluded from the list.
        ///     This will pull both Insert and Update type sync actions.
        /// </summary>
        /// <returns>List of <typeparamref name="T" /></returns>
        public IList<T> GetCreateOrUpdateActivitiesToSync(SyncActionEnum syncActionEnum)
        {
            return new List<T>();
        }

        /// <summary>
        ///     Gets a list of activity identifiers from the Sync table for the specified sync actions.
        /// </summary>
        /// <returns>List of <see cref="Guid" /></returns>
        public List<Guid> GetDeleteActivityIdsToSync()
        {
            return new List<Guid>();
        }

        /// <summary>
        ///     Creates Update Sync Records for all activities.
        /// </summary>
        public void CreateSyncRecordsForAll()
        {
        }

        /// <summary>
        ///     Deletes all Sync Records for the specified <paramref name="id" />.
        /// </summary>
        /// <param name="id">The <see cref="Guid">identifier</see> of the activity to delete sync records for.</param>
        public bool DeleteSyncRecordsById(Guid id)
        {
            return true;
        }

        /// <summary>
        ///     To be loaded with DateTime? the last time a sync was completed for current activity.
        /// </summary>
        public DateTime? LastSyncedOn { get; set; }

        #endregion

        #region Load

        /// Loading should always be from _filteredItems unless specifically prvents (such as LoadActivity by GUID for example)
        /// in which case _allItems should be used.

        /// <summary>
        /// <see cref="IActivityStore{T}" />
        /// </summary>
        public T LoadActivity(Guid id)
        {
            // Looks up by Id across all children, so a known Id is found whatever child is
            // selected.
            return _allItems.FirstOrDefault(i => i.Id == id);
        }

        /// <summary>
        /// <see cref="IActivityStore{T}" />
        /// </summary>
        public T LoadMostRecentActivity()
        {
            return _filteredItems.OrderByDescending(i => i.OccurredDate).FirstOrDefault();
        }

        /// <summary>
        /// <see cref="IActivityStore{T}" />
        /// </summary>
        public T LoadMostRecentActivityWithFilter(Func<T, bool> filter)
        {
            // The filter runs after narrowing to the selected child; returns default when nothing
            // matches.
            return _filteredItems.Where(filter).OrderByDescending(i => i.OccurredDate).FirstOrDefault();
        }

        /// <summary>
        /// <see cref="IActivityStore{T}" />
        /// </summary>
        public ObservableCollection<T> LoadActivityByDateRange(DateTime startDate, DateTime endDate)
        {
            // Both bounds are inclusive.
            return new ObservableCollection<T>(_filteredItems.Where(i => i.OccurredDate >= startDate && i.OccurredDate <= endDate));
        }

        /// <summary>
        /// <see cref="IActivityStore{T}" />
        /// </summary>
        public IObservable<T> LoadActivitiesByDateRange(DateTime startDate, DateTime endDate)
        {
            return _filteredItems.Where(i => i.OccurredDate >= startDate && i.OccurredDate <= endDate).ToObservable();
        }

        /// <summary>
        /// <see cref="IActivityStore{T}" />
        /// </summary>
        public IObservable<T> LoadAllActivities()
        {
            return _filteredItems.ToObservable();
        }

        #endregion

        #region Reports

        /// <summary>
        ///     Gets the count of all stored activities.
        /// </summary>
        /// <returns><see cref="int" /> representing the total count of activities.</returns>
        public int GetActivityCount()
        {
            // Counts every child's activities, unlike the load methods.
            return _allItems.Count;
        }

        /// <summary>
        ///     Gets the earliest occurrence for the activity.
        /// </summary>
        public DateTime? GetFirstOccurrence()
        {
            // Returns null when the selected child has no activities.
            var activity = _filteredItems.OrderBy(a => a.OccurredDate).FirstOrDefault();
            return (activity == null ? (DateTime?)null : activity.OccurredDate);
        }

        /// <summary>
        ///     Gets the latest occurrence for the activity.
        /// </summary>
        public DateTime? GetLastOccurrence()
        {
            var activity = _filteredItems.OrderByDescending(a => a.OccurredDate).FirstOrDefault();
            return (activity == null ? (DateTime?)null : activity.OccurredDate);
        }

        #endregion
    }
}
