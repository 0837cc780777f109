/*
 * Light sync record for one family-scoped entity type. Unlike the activity variants it holds no
 * store, only a caller-supplied LastSyncedOn and the family id. It stores typeof(T) in
 * TypeOfEntity at construction.
 */
using FenraVel.Common.PCL.Contracts.Models.Activity;
using System;

namespace FenraVel.DataServiceClient.Common.SyncInfo
{
    public class FamilyEntitySyncInfo<T> : IEntitySyncInfo
        where T : IFamilyEntity
    {
        public FamilyEntitySyncInfo(DateTime? lastSyncedOn, Guid familyId)
        {
            LastSyncedOn = lastSyncedOn;
            FamilyId = familyId; 
            TypeOfEntity = typeof(T);
        }

        /// <summary>
        /// The setter is public, so TypeOfEntity can later be changed away from T.
        /// </summary>
        public Type TypeOfEntity { get; set; }

        public DateTime? LastSyncedOn { get; set; }

        public bool DoNotPerformSync { get; set; }

        public int DownloadCount { get; set; }

        public Guid FamilyId { get; private set; }

        public Guid ChildId { get; private set; }
    }
}
