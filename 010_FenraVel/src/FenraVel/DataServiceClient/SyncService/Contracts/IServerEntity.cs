/*
 * Base server entity contract: a Guid key plus when and by whom it was last synced.
 */
namespace FenraVel.DataServiceClient.SyncService.Contracts
{
    using System;

    public interface IServerEntity
    {
        Guid Id { get; set; }

        DateTime LastSyncedOn { get; set; }
        string LastSyncedBy { get; set; }
    }
}
