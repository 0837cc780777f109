/*
 * A server entity, not necessarily an activity, carrying a FamilyId.
 */
namespace FenraVel.DataServiceClient.SyncService.Contracts
{
    using System;

    public interface IFamilyServerEntity : IServerEntity
    {
        Guid FamilyId { get; set; }
    }
}
