/*
 * Keys in-process items by the family id of their wrapped activity. Lookups return the first item
 * for a family, and the stored sync time comes from the first listed item of the same family.
 * Removal drops every listed entry for that family, so there is one item per family.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models.InProcessActivity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;

namespace DalbeTro.Services.Data.InProcessActivity
{
    public class InProcessFamilyActivityStore<T, TB> : InProcessActivityStore<T, TB>, IInProcessFamilyActivityStore<T, TB>, IInProcessActivityStore<T, TB> where T : IInProcessActivity<TB> where TB : IFamilyActivity
    {
        public InProcessFamilyActivityStore(IFileStore fileStore) : base(fileStore)
        {
        }

        public T LoadByFamilyId(Guid familyId)
        {
            return LoadAll().FirstOrDefault(inProcessContainer => inProcessContainer.Activity.FamilyId == familyId);
        }

        protected override DateTime? GetStoredLastSynced(T item, IList<T> allInProcessItems)
        {
            // The first entry whose family id matches supplies LastSyncedOn; when none matches,
            // null is returned.
            var allItems = allInProcessItems.FirstOrDefault(ipa => item.Activity.FamilyId == ipa.Activity.FamilyId);

            return allItems?.LastSyncedOn;
        }

        protected override void RemoveExistingItemFromList(IList<T> inputListOfItems, T itemToRemove)
        {
            // Matches are copied with ToList before removal, because removing from the list while
            // enumerating it would fail.
            var itemsToRemove = inputListOfItems.Where(item => item.Activity.FamilyId == itemToRemove.Activity.FamilyId).ToList();

            if (itemsToRemove.Count <= 0)
                return;

            foreach (var item in itemsToRemove)
            {
                inputListOfItems.Remove(item);
            }
        }
    }
}
