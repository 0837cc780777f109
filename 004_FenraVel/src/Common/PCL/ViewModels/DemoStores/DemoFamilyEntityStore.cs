/*
 * Extends the in-memory demo store with a FamilyId that is set once at construction and can't
 * change afterwards, so each instance belongs to one family.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Common.Services;

namespace FenraVel.Common.PCL.ViewModels.DemoStores
{
    public class DemoFamilyEntityStore<T> : DemoEntityStore<T>, IFamilyEntityStore<T> where T : IFamilyEntity
    {
        public Guid FamilyId { get; }

        public DemoFamilyEntityStore(IFileStore fileStore, Guid familyId) 
        {
            FamilyId = familyId;
        }
    }
}
