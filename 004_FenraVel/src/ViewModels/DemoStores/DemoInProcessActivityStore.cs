using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models.InProcessActivity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;

namespace FenraVel.ViewModels.DemoStores
{
    /// <summary>
    /// <see cref="IInProcessActivityStore{T,TB}"/>
    /// </summary>
    public class DemoInProcessActivityStore<T, TB> : IInProcessActivityStore<T, TB> where T : IInProcessActivity<TB> where TB : IActivity
    {
        /// <summary>
        /// A public property of items in scope of the store.
        /// </summary>
        public readonly ObservableCollection<T> Items = new ObservableCollection<T>();

        /// <summary>
        /// <see cref="IInProcessActivityStore{T,TB}"/>
        /// </summary>
        public void Save(T inProcessActivity, bool doNotStoreSyncRecord = false)
        {
            // Saving again replaces the entry for the same wrapped activity. View models save and
            // the glance reads on pool threads, so the list is changed and read under its lock.
            lock (Items)
            {
                Items.Remove(i => i.Activity.Id == inProcessActivity.Activity.Id);
                Items.Add(inProcessActivity);
            }
        }

        /// <summary>
        /// <see cref="IInProcessActivityStore{T,TB}"/>
        /// </summary>
        public IList<T> LoadAll()
        {
            // Returns the live collection, so callers' changes alter the store.
            return Items;
        }

        /// <summary>
        /// <see cref="IInProcessActivityStore{T,TB}"/>
        /// </summary>
        public bool Delete(T activity, bool doNotStoreSyncRecord = false)
        {
            // Matches on the wrapped activity's Id and reports true even when nothing was removed.
            lock (Items)
                Items.Remove(i => i.Activity.Id == activity.Activity.Id);
            return true;
        }

        /// <summary>
        /// <see cref="IInProcessActivityStore{T,TB}"/>
        /// </summary>
        public List<Guid> GetDeleteActivityIdsToSync()
        {
            return new List<Guid>();
        }

        /// <summary>
        /// <see cref="IInProcessActivityStore{T,TB}"/>
        /// </summary>
        public bool DeleteSyncRecordsById(Guid id)
        {
            return true;
        }
    }
}
