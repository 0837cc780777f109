/*
 * Adds lookup by family to the in-memory in-process store; it returns the first held item whose
 * wrapped activity has the given family id, or default when none does.
 */
using System;
using System.Linq;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models.InProcessActivity;
using FenraVel.Contracts.Services.Stores.InProcessActivity;

namespace FenraVel.ViewModels.DemoStores
{
    /// <summary>
    /// <see cref="IInProcessFamilyActivityStore{T,TB}"/>
    /// </summary>
    public class DemoInProcessFamilyActivityStore<T, TB> : DemoInProcessActivityStore<T, TB>, IInProcessFamilyActivityStore<T, TB> where T : IInProcessActivity<TB> where TB : IFamilyActivity
    {
        /// <summary>
        /// <see cref="IInProcessFamilyActivityStore{T,TB}"/>
        /// </summary>
        public T LoadByFamilyId(Guid familyId)
        {
            // Locks the list that Save and Delete lock, so the search never sees it half-changed;
            // if several items share a family, the first in list order wins.
            lock (Items)
                return Items.FirstOrDefault(i => i.Activity.FamilyId == familyId);
        }
    }
}
