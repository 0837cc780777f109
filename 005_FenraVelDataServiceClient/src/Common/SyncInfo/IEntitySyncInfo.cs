/*
 * Entity counterpart of IActivitySyncInfo, keyed by TypeOfEntity and with DownloadCount in place
 * of DownloadActivityCount.
 */
using System;

namespace FenraVel.DataServiceClient.Common.SyncInfo
{
    public interface IEntitySyncInfo
    {
        Type TypeOfEntity { get; }

        DateTime? LastSyncedOn { get; set; }

        bool DoNotPerformSync { get; set; }

        int DownloadCount { get; set; }

        Guid FamilyId { get; }

        Guid ChildId { get; }
    }
}
