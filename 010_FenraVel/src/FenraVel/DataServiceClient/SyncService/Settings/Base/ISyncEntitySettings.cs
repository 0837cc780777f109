/*
 * Sync settings per entity type: a server object name and a way to build that type's
 * DataServiceQuery against a given context.
 */
namespace FenraVel.DataServiceClient.SyncService.Settings.Base
{
    using System.Data.Services.Client;

    using Contracts;

    public interface ISyncEntitySettings<T>
        where T : IServerEntity
    {
        string ServerObjectName { get; set; }

        DataServiceQuery<T> GetQueryForContext(FenraVelEntities context);
    }
}
