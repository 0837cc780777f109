/*
 * Contract for saving, loading as an observable collection, and deleting by Guid reference data
 * items.
 */
using FenraVel.Contracts.Models.ReferenceData;
using System;
using System.Collections.ObjectModel;

namespace FenraVel.Contracts.Services.Stores.ReferenceData
{
	public interface IReferenceDataStore<T> where T : IReferenceData
	{
		Guid SaveItem(T referenceDataItem);
		ObservableCollection<T> LoadAll();
		bool DeleteItemById(Guid id);
    }
}
