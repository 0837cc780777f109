/*
 * Adds the occurred date, creation time and creator id, which BaseActivityAdapter copies for every
 * activity.
 */
namespace FenraVel.DataServiceClient.SyncService.Contracts
{
    using System;

    public interface IServerActivity : ISoftDeleteServerEntity, IServerEntity
    {
        DateTime OccurredDate { get; set; }
        DateTime CreatedOn { get; set; }
        Guid CreatedByUserId { get; set; }
    }
}
