/*
 * Stores entities that belong to no family under GlobalEntities joined with the type name, one
 * file per entity, named only from its Id.
 */
using System.IO;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Models.Activity;

namespace FenraVel.Common.PCL.Common.Services.Store
{
    public class GlobalEntityStore<T> : EntityStore<T> where T : IEntity, new()
    {
        /// <summary>
        /// Built once in either constructor; GetStorePath returns it unchanged.
        /// </summary>
        private readonly string _fullStorePath;

        private const string StorePathRoot = "GlobalEntities";


        public GlobalEntityStore(FenraVel.Common.PCL.Contracts.Services.FileStore.IFileStore fileStore)
            : base(fileStore)
        {
            string typeName = typeof(T).Name;
            _fullStorePath = Path.Combine(StorePathRoot, typeName);
        }

        public GlobalEntityStore(FenraVel.Common.PCL.Contracts.Services.FileStore.IFileStore fileStore, bool syncingDisabled)
            : base(fileStore, syncingDisabled)
        {
            string typeName = typeof(T).Name;
            _fullStorePath = Path.Combine(StorePathRoot, typeName);
        }

        public override string GetStorePath()
        {
            return _fullStorePath;
        }

        /// <summary>
        /// The name depends only on Id, so the base delete-before-save finds and replaces the same
        /// file.
        /// </summary>
        public override string GetFileNameForEntity(T entity)
        {
            return FileNameHelper.GetFileNameForGuid(entity.Id);
        }
    }
}
