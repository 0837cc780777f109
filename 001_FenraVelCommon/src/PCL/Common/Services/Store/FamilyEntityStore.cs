/*
 * Scopes entity storage to one family: files go under the family id joined with the entity type
 * name, and each save overwrites the entity's FamilyId with this store's FamilyId before the base
 * save runs. An entity that carried another family's id is therefore saved under this family.
 */
using System;
using System.IO;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.PCL.Contracts.Services.Stores;

namespace FenraVel.Common.PCL.Common.Services.Store
{
    public partial class FamilyEntityStore<T> : EntityStore<T>, IFamilyEntityStore<T> 
        where T : IFamilyEntity, new()
    {
        public Guid FamilyId { get; }

        /// <summary>
        /// Computed once per closed generic type, so every store of one T shares the same
        /// subdirectory name.
        /// </summary>
        private static readonly string TypeName = typeof (T).Name;
        
        public FamilyEntityStore(IFileStore fileStore, Guid familyId) 
            : base(fileStore)
        {
            FamilyId = familyId;
        }

        public FamilyEntityStore(IFileStore fileStore, bool syncingDisabled, Guid familyId)
            : base(fileStore, syncingDisabled)
        {
            FamilyId = familyId;
        }

        public override string GetStorePath()
        {
            return Path.Combine(FamilyId.ToString(), TypeName);
        }

        /// <summary>
        /// The base single-argument save calls the virtual two-argument overload, so FamilyId is
        /// set again there; the result is the same.
        /// </summary>
        public override System.Threading.Tasks.Task<Guid> SaveAsync(T entity)
        {
            entity.FamilyId = FamilyId;
            return base.SaveAsync(entity);
        }

        public override System.Threading.Tasks.Task<Guid> SaveAsync(T entity, bool doNotStoreSyncRecord)
        {
            entity.FamilyId = FamilyId;
            return base.SaveAsync(entity, doNotStoreSyncRecord);
        }
    }
}
