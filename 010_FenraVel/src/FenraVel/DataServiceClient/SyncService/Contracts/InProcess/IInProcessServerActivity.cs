namespace FenraVel.DataServiceClient.SyncService.Contracts.InProcess
{
    using System;

    /// <summary>
    /// A running (in-process) activity as the server keeps it: the whole client object travels
    /// serialized in InProcessActivity.
    /// </summary>
    public interface IInProcessServerActivity : IServerEntity
    {
        Guid CreatedByUserId { get; set; }
        DateTime CreatedOn { get; set; }
        DateTime LastUpdatedOn { get; set; }
        string InProcessActivity { get; set; }
    }
}
