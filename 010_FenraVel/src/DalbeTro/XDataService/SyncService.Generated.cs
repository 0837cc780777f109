/*
 * Syncs client entities and activities with a remote data service. The public generic methods look
 * up the server type paired with the client type T in _serverEntityTypeMapping, then use
 * reflection to call a public method that takes both types. That method builds the request on a
 * context from CreateContext. Uploads go through PostSingleAsync or DeleteActivityInCloud.
 * Downloads build a filtered DataServiceQuery from settings resolved out of _serviceDIcontainer
 * and pass it to ForResourceFromServer. The two Refresh methods send the client's sync bookmarks
 * in a compressed request header and write the server's download counts back onto the caller's own
 * objects.
 */
using FenraVel.DataServiceClient.SyncService;
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.DataServiceClient.Common;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.DataServiceClient.Contracts;
using FenraVel.Contracts.Models.Activity;
using FenraVel.DataServiceClient.Common.SyncInfo;
using FenraVel.DataServiceClient.SyncService.Settings;
using FenraVel.DataServiceClient.SyncService.Settings.Base;
using System.Reflection;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.DataServiceClient.SyncService.Contracts;

namespace DalbeTro.XDataService
{
    public partial class SyncService : ISyncService
    {
        private readonly ISerializer _serializer;
        private readonly Uri _serviceURI;
        /// <summary>
        /// Every *InCloud query method resolves its ISyncEntitySettings&lt;TS&gt; from this
        /// container, keyed by the server type.
        /// </summary>
        private Funq.Container _serviceDIcontainer;
        /// <summary>
        /// Maps each client entity type to its server type. Every dispatch and both Refresh methods
        /// index it directly, so an unmapped client type throws KeyNotFoundException before any
        /// request is built.
        /// </summary>
        private Dictionary<Type, Type> _serverEntityTypeMapping;
        private string _pushInstallationId;
        private bool _useSandboxForPushNotifications;

        public SyncService(ISerializer serializer)
        {
            _serializer = serializer;
            // Both calls come before any public method can run, so the container and the type map
            // are in place by the first dispatch.
            InitDIContainer();
            ConfigureServerActivityTypes();
            _serviceURI = new Uri("https://sync.example/SyncService.svc");
        }

        public Task<SyncResponse<T>> AddEntity<T>(string userSessionId, string instanceId, T clientEntity) where T : IEntity
        {
            var param = new PostParam<T>()
            {
                UserSessionId = userSessionId,
                InstanceId = instanceId,
                ClientEntity = clientEntity
            };

            var type = typeof(T);
            // The server type found here becomes the second type argument of the method built
            // below. That is how a call with only T reaches a method that also needs TS.
            var serverEntityType = _serverEntityTypeMapping[type];
            // GetMethod looks up a public method by its string name. Renaming AddEntityInCloud,
            // making it non-public or adding an overload would break this lookup at run time, not
            // at compile time.
            var methodInfo = typeof(SyncService).GetMethod("AddEntityInCloud").MakeGenericMethod(new Type[] { type, serverEntityType });
            // Invoke returns the task from AddEntityInCloud, so the cast only holds while that
            // method returns Task<SyncResponse<T>>. An exception thrown synchronously inside the
            // target arrives wrapped in TargetInvocationException.
            return (Task<SyncResponse<T>>)methodInfo.Invoke(this, new object[] { param });
        }

        public Task<SyncResponse<T>> UpdateEntity<T>(string userSessionId, string instanceId, T clientEntity) where T : IEntity
        {
            var param = new PostParam<T>()
            {
                UserSessionId = userSessionId,
                InstanceId = instanceId,
                ClientEntity = clientEntity
            };

            var type = typeof(T);
            var serverEntityType = _serverEntityTypeMapping[type];
            var methodInfo = typeof(SyncService).GetMethod("UpdateEntityInCloud").MakeGenericMethod(new Type[] { type, serverEntityType });
            return (Task<SyncResponse<T>>)methodInfo.Invoke(this, new object[] { param });
        }

        public Task<SyncResponse<T>> DeleteEntity<T>(string userSessionId, string instanceId, Guid activityId) where T : IEntity
        {
            // No ClientEntity is set for a delete. The id travels both in ActivityIdToDelete and
            // as the separate argument below.
            var param = new PostParam<T>()
            {
                UserSessionId = userSessionId,
                ActivityIdToDelete = activityId,
                InstanceId = instanceId
            };

            var type = typeof(T);
            var serverEntityType = _serverEntityTypeMapping[type];
            var methodInfo = typeof(SyncService).GetMethod("DeleteEntityInCloud").MakeGenericMethod(new Type[] { type, serverEntityType });
            // The array order must match DeleteEntityInCloud's parameters, which are the PostParam
            // first and then the Guid.
            return (Task<SyncResponse<T>>)methodInfo.Invoke(this, new object[] { param, activityId});
        }

        /// <summary>
        /// The server copy is stamped with this instance and the current UTC time before upload
        /// (PostSingleAsync), and the server's answer decides IsSuccess.
        /// </summary>
        public Task<SyncResponse<T>> AddEntityInCloud<T, TS>(PostParam<T> param) 
            where T : IEntity 
            where TS : IServerEntity, new()
        {
            return this.PostSingleAsync<T, TS>(param);
        }

        public Task<SyncResponse<T>> UpdateEntityInCloud<T, TS>(PostParam<T> param) 
            where T : IEntity 
            where TS : IServerEntity, new()
        {
            return this.PostSingleAsync<T, TS>(param);
        }

        /// <summary>
        /// The id passed separately identifies what is deleted (or flagged deleted, for soft-delete
        /// types), and the response carries no entity.
        /// </summary>
        public Task<SyncResponse<T>> DeleteEntityInCloud<T, TS>(PostParam<T> param, Guid entityId) 
            where T : IEntity 
            where TS : IServerEntity, new()
        {
            // The arguments are passed in swapped order, id first and param second, to match
            // DeleteActivityInCloud's signature.
            return DeleteActivityInCloud<T, TS>(entityId, param);
        }

        /// <summary>
        /// Works in place. Each client item that matches an item the server returns gets a new
        /// DownloadActivityCount, and its DoNotPerformSync is set. Items with no match are left
        /// unchanged.
        /// </summary>
        public async Task RefreshActivitySyncInfoListFromServer(string userSessionId, string instanceId, Guid userId, List<IActivitySyncInfo> clientSyncItems)
        {
            var serverItemsToSend = new List<ServerActivitySyncInfo>();
            foreach(var clientSyncItem in clientSyncItems)
            {
                //turn into server type objects to send
                var serverItem = new ServerActivitySyncInfo()
                {
                    MenuItemId = clientSyncItem.MenuItem,
                    UserId = userId,
                    LastSyncedBy = instanceId,
                    FamilyId = clientSyncItem.FamilyId,
                    ChildId = clientSyncItem.ChildId
                };
                // LastSyncedOn is copied only when the client has one. Otherwise the server item
                // keeps whatever value its own initialisation gives it.
                if(clientSyncItem.LastSyncedOn != null)
                {
                    serverItem.LastSyncedOn = clientSyncItem.LastSyncedOn;
                }
                serverItemsToSend.Add(serverItem);
            }
            var context = CreateContext(userSessionId);
            // The handler is attached before Execute so it runs as the request goes out. The list
            // is serialised and compressed inside the handler, so the header reflects
            // serverItemsToSend at send time.
            context.SendingRequest += (sender, args) => {
                var json = _serializer.Serialize(serverItemsToSend);
                var compressed = CompressForTransfer(json);
                args.RequestHeaders["SyncActivityList"] = compressed;
            };
            var query = context.CreateQuery<string>("RefreshSyncActivityList");
            // Execute is a blocking call, so it is pushed onto the thread pool.
            // ConfigureAwait(false) lets the rest of the method continue on any thread.
            var response = await Task.Run(() => query.Execute()).ConfigureAwait(false);
            var list = response?.ToList();
            // The server answers with strings, and only the first one is read, as a whole JSON
            // list. A null response, an empty result or a null first string ends the method with
            // no client item changed.
            var first = list?.FirstOrDefault();
            if (first == null)
                return;
            var itemsFromServer = _serializer.Deserialize<List<ServerActivitySyncInfo>>(first);
            foreach (var serverItem in itemsFromServer)
            {
                // A server item is matched on menu item, family, child and LastSyncedOn, so the
                // server must echo back the same LastSyncedOn it was sent. If several client items
                // share these keys, only the first is updated.
                var clientSyncInfo = clientSyncItems.FirstOrDefault(c =>
                    c.MenuItem == serverItem.MenuItemId &&
                    c.FamilyId == serverItem.FamilyId &&
                    c.ChildId == serverItem.ChildId &&
                    c.LastSyncedOn == serverItem.LastSyncedOn
                );
                if (clientSyncInfo != null)
                {
                    clientSyncInfo.DownloadActivityCount = serverItem.DownloadActivityCount;
                    // A count of zero marks the item to be skipped on the next sync. For example,
                    // 0 gives DoNotPerformSync = true, and 3 gives false.
                    clientSyncInfo.DoNotPerformSync = serverItem.DownloadActivityCount == 0;
                }
                else System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// The entity counterpart of RefreshActivitySyncInfoListFromServer. It uses the same send,
        /// read and match flow, but items are keyed by the server type's name instead of a menu
        /// item, and the count goes to DownloadCount.
        /// </summary>
        public async Task RefreshEntitySyncInfoListFromServer(string userSessionId, string instanceId, Guid userId, List<IEntitySyncInfo> clientSyncItems)
        {
            var serverItemsToSend = new List<ServerEntitySyncInfo>();
            foreach (var clientSyncItem in clientSyncItems)
            {
                //turn into server type objects to send
                var serverItem = new ServerEntitySyncInfo()
                {
                    EntityName = _serverEntityTypeMapping[clientSyncItem.TypeOfEntity].Name,
                    UserId = userId,
                    LastSyncedBy = instanceId,
                    FamilyId = clientSyncItem.FamilyId,
                    ChildId = clientSyncItem.ChildId
                };
                if (clientSyncItem.LastSyncedOn != null)
                {
                    serverItem.LastSyncedOn = clientSyncItem.LastSyncedOn;
                }
                serverItemsToSend.Add(serverItem);
            }
            var context = CreateContext(userSessionId);
            // This uses the same header technique as the activity refresh, but under the
            // "SyncEntityList" header name, which the "RefreshSyncEntityList" query on the other
            // side reads.
            context.SendingRequest += (sender, args) => {
                var json = _serializer.Serialize(serverItemsToSend);
                var compressed = CompressForTransfer(json);
                args.RequestHeaders["SyncEntityList"] = compressed;
            };
            var query = context.CreateQuery<string>("RefreshSyncEntityList");
            var response = await Task.Run(() => query.Execute()).ConfigureAwait(false);
            var list = response?.ToList();
            var first = list?.FirstOrDefault();
            if (first == null)
                return;
            var itemsFromServer = _serializer.Deserialize<List<ServerEntitySyncInfo>>(first);
            foreach (var serverItem in itemsFromServer)
            {
                // The client side of the match is mapped to a server name again for each
                // comparison. Two client types mapped to the same server type would both match,
                // and only the first would be updated.
                var clientSyncInfo = clientSyncItems.FirstOrDefault(c =>
                    _serverEntityTypeMapping[c.TypeOfEntity].Name == serverItem.EntityName &&
                    c.FamilyId == serverItem.FamilyId &&
                    c.ChildId == serverItem.ChildId &&
                    c.LastSyncedOn == serverItem.LastSyncedOn
                );
                if (clientSyncInfo != null)
                {
                    clientSyncInfo.DownloadCount = serverItem.DownloadCount;
                    // Zero pending downloads turns the sync off for this item, in the same way as
                    // the activity variant.
                    clientSyncInfo.DoNotPerformSync = serverItem.DownloadCount == 0;
                }
                else System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// A null lastSyncedOn asks for every activity of the child. A value asks only for changes
        /// made after it, as filtered in GetChildActivitiesInCloud.
        /// </summary>
        public Task<SyncQueryResponse<T>> GetChildActivities<T>(string userSessionId, string instanceId, DateTime? lastSyncedOn, Guid childId) where T : IChildActivity
        {
            var param = new QueryParameters()
            {
                UserSessionId = userSessionId,
                InstanceId = instanceId,
                LastSyncedOn = lastSyncedOn,
                ChildId = childId
            };
            var type = typeof(T);
            var serverActivityType = _serverEntityTypeMapping[type];
            var methodInfo = typeof(SyncService).GetMethod("GetChildActivitiesInCloud").MakeGenericMethod(new Type[] { type, serverActivityType });
            return (Task<SyncQueryResponse<T>>)methodInfo.Invoke(this, new object[] { param });
        }

        public Task<SyncQueryResponse<T>> GetFamilyActivities<T>(string userSessionId, string instanceId, DateTime? lastSyncedOn, Guid familyId) where T : IFamilyActivity
        {
            var param = new QueryParameters()
            {
                UserSessionId = userSessionId,
                InstanceId = instanceId,
                LastSyncedOn = lastSyncedOn,
                FamilyId = familyId
            };
            var type = typeof(T);
            var serverActivityType = _serverEntityTypeMapping[type];
            MethodInfo methodInfo;
            // Server types that implement IFamilyServerActivityNullable are sent to the
            // nullable-family query. Every other type goes to the plain one. The choice is made
            // per call from the mapped server type's interfaces.
            if(serverActivityType.GetInterfaces().Any(i=>i == typeof(IFamilyServerActivityNullable)))
                methodInfo = typeof(SyncService).GetMethod("GetFamilyNullableActivitiesInCloud").MakeGenericMethod(new Type[] { type, serverActivityType });
            else
                methodInfo = typeof(SyncService).GetMethod("GetFamilyActivitiesInCloud").MakeGenericMethod(new Type[] { type, serverActivityType });
            return (Task<SyncQueryResponse<T>>)methodInfo.Invoke(this, new object[] { param });
        }

        public Task<SyncQueryResponse<T>> GetUserActivities<T>(string userSessionId, string instanceId, DateTime? lastSyncedOn, Guid userId) where T : IUserActivity
        {
            var param = new QueryParameters()
            {
                UserSessionId = userSessionId,
                InstanceId = instanceId,
                LastSyncedOn = lastSyncedOn,
                UserId = userId
            };
            var type = typeof(T);
            var serverActivityType = _serverEntityTypeMapping[type];
            var methodInfo = typeof(SyncService).GetMethod("GetUserActivitiesInCloud").MakeGenericMethod(new Type[] { type, serverActivityType });
            return (Task<SyncQueryResponse<T>>)methodInfo.Invoke(this, new object[] { param });
        }

        /// <summary>
        /// Despite the Global name, the parameters carry a UserId, and that id reaches
        /// GetAllEntitiesInCloud through QueryParameters.
        /// </summary>
        public Task<SyncQueryResponse<T>> GetGlobalEntities<T>(string userSessionId, string instanceId, DateTime? lastSyncedOn, Guid userId) where T : IEntity
        {
            var param = new QueryParameters()
            {
                UserSessionId = userSessionId,
                InstanceId = instanceId,
                LastSyncedOn = lastSyncedOn,
                UserId = userId
            };
            var type = typeof(T);
            var serverActivityType = _serverEntityTypeMapping[type];
            var methodInfo = typeof(SyncService).GetMethod("GetAllEntitiesInCloud").MakeGenericMethod(new Type[] { type, serverActivityType });
            return (Task<SyncQueryResponse<T>>)methodInfo.Invoke(this, new object[] { param });
        }

        /// <summary>
        /// The only query here that sets both FamilyId and UserId, so GetFamilyEntitiesInCloud can
        /// filter on either.
        /// </summary>
        public Task<SyncQueryResponse<T>> GetFamilyEntities<T>(string userSessionId, string instanceId, DateTime? lastSyncedOn, Guid userId, Guid familyId) where T : IFamilyEntity
        {
            var param = new QueryParameters()
            {
                UserSessionId = userSessionId,
                FamilyId = familyId,
                InstanceId = instanceId,
                LastSyncedOn = lastSyncedOn,
                UserId = userId
            };
            var type = typeof(T);
            var serverActivityType = _serverEntityTypeMapping[type];
            var methodInfo = typeof(SyncService).GetMethod("GetFamilyEntitiesInCloud").MakeGenericMethod(new Type[] { type, serverActivityType });
            return (Task<SyncQueryResponse<T>>)methodInfo.Invoke(this, new object[] { param });
        }

        /// <summary>
        /// The new() constraint on T and the TS server type are both passed on to
        /// ForResourceFromServer, which turns the server rows it gets back into T.
        /// </summary>
        public Task<SyncQueryResponse<T>> GetChildActivitiesInCloud<T, TS>(QueryParameters param)
            where T : IChildActivity, new()
            where TS : IChildServerActivity
        {
            var context = CreateContext(param.UserSessionId);
            // Settings are resolved per server type and supply the base query for this context.
            // The filters below are added on top of that query.
            var settings = _serviceDIcontainer.Resolve<ISyncEntitySettings<TS>>();
            // The filter is a LINQ expression over DataServiceQuery, so the conditions are sent to
            // the service rather than run on the client. The cast back to DataServiceQuery<TS>
            // depends on the settings returning one.
            var query = default(DataServiceQuery<TS>);
            //additional filters
            if(param.LastSyncedOn == null)
            {
                query = (DataServiceQuery<TS>)settings.GetQueryForContext(context)
                .Where((a) => a.ChildId == param.ChildId);
            }
            else
            {
                query = (DataServiceQuery<TS>)settings.GetQueryForContext(context)
                .Where((a) => a.ChildId == param.ChildId
                && a.LastSyncedOn > param.LastSyncedOn.Value
                && (a.LastSyncedBy != param.InstanceId || a.LastSyncedBy == null));                
            }
            // The query and the context it was built on are passed on together, because the query
            // can run only on that context.
            return this.ForResourceFromServer<T, TS>(query, context);
        }

        /// <summary>
        /// The family counterpart of GetChildActivitiesInCloud: the same time and instance filters,
        /// on FamilyId.
        /// </summary>
        public Task<SyncQueryResponse<T>> GetFamilyActivitiesInCloud<T, TS>(QueryParameters param)
            where T : IFamilyActivity, new()
            where TS : IFamilyServerActivity
        {
            var context = CreateContext(param.UserSessionId);
            var settings = _serviceDIcontainer.Resolve<ISyncEntitySettings<TS>>();
            var query = default(DataServiceQuery<TS>);
            // FamilyId is compared directly because TS is constrained to IFamilyServerActivity.
            if (param.LastSyncedOn == null)
            {
                query = (DataServiceQuery<TS>)settings.GetQueryForContext(context)
                .Where((a) => a.FamilyId == param.FamilyId);
            }
            else
            {
                query = (DataServiceQuery<TS>)settings.GetQueryForContext(context)
                .Where((a) => a.FamilyId == param.FamilyId
                && a.LastSyncedOn > param.LastSyncedOn.Value
                && (a.LastSyncedBy != param.InstanceId || a.LastSyncedBy == null));
            }
            return this.ForResourceFromServer<T, TS>(query, context);
        }

        /// <summary>
        /// As GetFamilyActivitiesInCloud, for server types whose FamilyId may be null (rows not yet
        /// assigned to a family never match).
        /// </summary>
        public Task<SyncQueryResponse<T>> GetFamilyNullableActivitiesInCloud<T, TS>(QueryParameters param)
            where T : IFamilyActivity, new()
            where TS : IFamilyServerActivityNullable
        {
            var context = CreateContext(param.UserSessionId);
            var settings = _serviceDIcontainer.Resolve<ISyncEntitySettings<TS>>();
            var query = default(DataServiceQuery<TS>);
            // This body matches GetFamilyActivitiesInCloud. Only the TS constraint differs, which
            // is what lets the FamilyId comparison compile against a nullable FamilyId.
            if (param.LastSyncedOn == null)
            {
                query = (DataServiceQuery<TS>)settings.GetQueryForContext(context)
                .Where((a) => a.FamilyId == param.FamilyId);
            }
            else
            {
                query = (DataServiceQuery<TS>)settings.GetQueryForContext(context)
                .Where((a) => a.FamilyId == param.FamilyId
                && a.LastSyncedOn > param.LastSyncedOn.Value
                && (a.LastSyncedBy != param.InstanceId || a.LastSyncedBy == null));
            }
            return this.ForResourceFromServer<T, TS>(query, context);
        }

        /// <summary>
        /// The user counterpart of GetChildActivitiesInCloud: activities created by param.UserId.
        /// </summary>
        public Task<SyncQueryResponse<T>> GetUserActivitiesInCloud<T, TS>(QueryParameters param)
            where T : IUserActivity, new()
            where TS : IServerActivity
        {
            var context = CreateContext(param.UserSessionId);
            var settings = _serviceDIcontainer.Resolve<ISyncEntitySettings<TS>>();
            var query = default(DataServiceQuery<TS>);
            // The rows are selected by CreatedByUserId, not by a family or child id. Incremental
            // runs apply the same strict-time and other-instance filters as the child and family
            // queries.
            if (param.LastSyncedOn == null)
            {
                query = (DataServiceQuery<TS>)settings.GetQueryForContext(context)
                .Where((a) => a.CreatedByUserId == param.UserId);
            }
            else
            {
                query = (DataServiceQuery<TS>)settings.GetQueryForContext(context)
                .Where((a) => a.CreatedByUserId == param.UserId
                && a.LastSyncedOn > param.LastSyncedOn.Value
                && (a.LastSyncedBy != param.InstanceId || a.LastSyncedBy == null));
            }
            // As in the other query methods, no request is sent until ForResourceFromServer runs
            // the query. This method only builds it.
            return this.ForResourceFromServer<T, TS>(query, context);
        }
    }
}
