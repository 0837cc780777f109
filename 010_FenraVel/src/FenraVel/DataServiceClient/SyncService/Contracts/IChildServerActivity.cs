/*
 * A server activity tied to a single child through ChildId.
 */
namespace FenraVel.DataServiceClient.SyncService.Contracts
{
    using System;

    public interface IChildServerActivity : IServerActivity, ISoftDeleteServerEntity, IServerEntity
    {
        Guid ChildId { get; set; }
    }
}
