/*
 * Same as IFamilyServerActivity, except that FamilyId may be null.
 */
namespace FenraVel.DataServiceClient.SyncService.Contracts
{
    using System;

    public interface IFamilyServerActivityNullable : IServerActivity, ISoftDeleteServerEntity, IServerEntity
    {
        Guid? FamilyId { get; set; }
    }
}
