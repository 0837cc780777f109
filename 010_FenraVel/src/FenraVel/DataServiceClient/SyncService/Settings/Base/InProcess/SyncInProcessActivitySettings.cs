/*
 * Pairs a server entity set name with a delegate that builds the DataServiceQuery for one
 * in-process activity type; the delegate is kept from construction and run later against whichever
 * FenraVelEntities context is given.
 */
namespace FenraVel.DataServiceClient.SyncService.Settings.Base.InProcess
{
    using System;
    using System.Data.Services.Client;

    using Contracts.InProcess;

    /// <summary>
    /// Sync settings of a running (in-process) activity: its entity set name and its query.
    /// </summary>
    public class SyncInProcessActivitySettings<T> : ISyncEntitySettings<T>
        where T : IInProcessServerActivity
    {
        private readonly Func<FenraVelEntities, DataServiceQuery<T>> _queryForContext;

        public SyncInProcessActivitySettings(string name, Func<FenraVelEntities, DataServiceQuery<T>> queryForContext)
        {
            ServerObjectName = name;
            _queryForContext = queryForContext;
        }

        public string ServerObjectName { get; set; }

        /// <summary>
        /// Runs the stored delegate anew on each call, so every query returned is bound to the
        /// context passed in rather than to an earlier one.
        /// </summary>
        public DataServiceQuery<T> GetQueryForContext(FenraVelEntities context)
        {
            return _queryForContext(context);
        }
    }
}
