/*
 * A server activity tied to a single family through FamilyId.
 */
namespace FenraVel.DataServiceClient.SyncService.Contracts
{
    using System;

    public interface IFamilyServerActivity : IServerActivity, ISoftDeleteServerEntity, IServerEntity
    {
        Guid FamilyId { get; set; }
    }
}
