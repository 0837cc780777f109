/*
 * An in-process server activity that identifies its child through ChildId.
 */
namespace FenraVel.DataServiceClient.SyncService.Contracts.InProcess
{
    using System;

    public interface IChildInProcessServerActivity : IInProcessServerActivity, IServerEntity
    {
        Guid ChildId { get; set; }
    }
}
