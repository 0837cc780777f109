using System;
using System.Collections.ObjectModel;
using FenraVel.Common.Helpers;
using FenraVel.Contracts.Models.ReferenceData;
using FenraVel.Contracts.Services.Stores.ReferenceData;

namespace FenraVel.ViewModels.DemoStores
{
    /// <summary>
    ///     In-memory storage of reference data items.
    /// </summary>
    public class DemoReferenceDataStore<T> : IReferenceDataStore<T> where T : IReferenceData
    {
        /// <summary>
        /// Held per instance; each store object starts empty.
        /// </summary>
        private readonly ObservableCollection<T> _items;

        /// <summary>
        /// Instantiates a static store object
        /// </summary>
        public DemoReferenceDataStore()
        {
            _items = new ObservableCollection<T>();
        }

        /// <summary>
        /// See <see cref="IReferenceDataStore{T}" />
        /// </summary>
        public Guid SaveItem(T referenceDataItem)
        {
            // Every save assigns a new Id, so saving the same item twice adds a second entry.
            referenceDataItem.Id = Guid.NewGuid();
            _items.Add(referenceDataItem);
            return referenceDataItem.Id;
        }

        /// <summary>
        /// See <see cref="IReferenceDataStore{T}" />
        /// </summary>
        public ObservableCollection<T> LoadAll()
        {
            return _items;
        }

        /// <summary>
        /// See <see cref="IReferenceDataStore{T}" />
        /// </summary>
        public bool DeleteItemById(Guid id)
        {
            // Reports true whether or not an item with that Id existed.
            _items.Remove(i => i.Id == id);
            return true;
        }
    }
}
