/*
 * Common view over the user, family and child activity sync records, so one list can mix store
 * types. Only LastSyncedOn, DoNotPerformSync and DownloadActivityCount can be written through it.
 */
using System;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Setting;

namespace FenraVel.DataServiceClient.Common.SyncInfo
{
    public interface IActivitySyncInfo
    {
        ValidMenuItems MenuItem { get; }

        Type TypeOfActivity { get; }

        ActivityType ActivityType { get; }

        DateTime? LastSyncedOn { get; set; }

        bool DoNotPerformSync { get; set; }

        int DownloadActivityCount { get; set; }

        Guid FamilyId { get; }

        Guid ChildId { get; }
    }
}
