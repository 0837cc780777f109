/*
 * Adds lookup by child to the in-memory in-process store; it returns the first held item whose
 * wrapped activity has the given child id, or default when none does.
 */
using System;
using System.Linq;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models.InProcessActivity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;

namespace FenraVel.ViewModels.DemoStores
{
    /// <summary>
    ///     See <see cref="IInProcessChildActivityStore{T,TB}" />
    /// </summary>
    public class DemoInProcessChildActivityStore<T, TB> : DemoInProcessActivityStore<T, TB>, IInProcessChildActivityStore<T, TB> where T : IInProcessActivity<TB> where TB : IChildActivity
    {
        /// <summary>
        /// <see cref="IInProcessChildActivityStore{T,TB}" />
        /// </summary>
        public T LoadByChildId(Guid childId)
        {
            // Locks the list that Save and Delete lock, so the search never sees it half-changed;
            // if several items share a child, the first in list order wins.
            lock (Items)
                return Items.FirstOrDefault(i => i.Activity.ChildId == childId);
        }
    }
}
