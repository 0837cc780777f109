/*
 * Keys in-process items by the child id of their wrapped activity. Lookups return the first item
 * for a child, and the stored sync time comes from the first listed item with the same child.
 * Removing an item drops every listed entry for that child, so saving one item per child replaces
 * the old one.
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
    public class InProcessChildActivityStore<T,TB> : InProcessActivityStore<T, TB>, IInProcessChildActivityStore<T, TB>, IInProcessActivityStore<T, TB> where T : IInProcessActivity<TB> where TB : IChildActivity
    {
        public InProcessChildActivityStore(IFileStore fileStore) 
            : base(fileStore)
        {
        }

        public T LoadByChildId(Guid childId)
        {
            return LoadAll().FirstOrDefault(inProcessContainer => inProcessContainer.Activity.ChildId == childId);
        }

        protected override DateTime? GetStoredLastSynced(T item, IList<T> allInProcessItems)
        {
            // The null-conditional chain makes entries with a null item or activity compare
            // unequal, so they are skipped rather than matched.
            var allItems = allInProcessItems.FirstOrDefault(ipa => item.Activity.ChildId == ipa?.Activity?.ChildId);

            return allItems?.LastSyncedOn;
        }

        protected override void RemoveExistingItemFromList(IList<T> inputListOfItems, T itemToRemove)
        {
            // Matches are copied with ToList before removal, because removing from the list while
            // enumerating it would fail.
            var itemsToRemove = inputListOfItems.Where(ipa => itemToRemove.Activity.ChildId == ipa?.Activity?.ChildId).ToList();

            if (itemsToRemove.Count <= 0)
                return;

            foreach (var item in itemsToRemove)
            {
                inputListOfItems.Remove(item);
            }
        }
    }
}
