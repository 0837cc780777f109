namespace FenraVel.DataServiceClient.SyncService.Settings.Base
{
    using System;
    using System.Data.Services.Client;

    using Contracts;

    /// <summary>
    /// Names the entity set of server type T and builds its query (with its expands) on a context.
    /// </summary>
    public class SyncEntitySettings<T> : ISyncEntitySettings<T>
        where T : IServerEntity
    {
        private readonly Func<FenraVelEntities, DataServiceQuery<T>> _queryForContext;

        public SyncEntitySettings(string name, Func<FenraVelEntities, DataServiceQuery<T>> queryForContext)
        {
            ServerObjectName = name;
            _queryForContext = queryForContext;
        }

        public string ServerObjectName { get; set; }

        public DataServiceQuery<T> GetQueryForContext(FenraVelEntities context)
        {
            return _queryForContext(context);
        }
    }
}
