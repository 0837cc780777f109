/*
 * Calls a data service on behalf of a user session to load in-process activities for a child, ask
 * whether unassigned pumping activities exist, run two service operations that take their argument
 * in a request header, and fetch hidden events. Each public method builds its own context from the
 * session id. Blocking client calls run on the thread pool through Task.Run with
 * ConfigureAwait(false). Converters and query settings are resolved from the container, and each
 * server entity is copied into a new client model object by ToPOCO.
 */
namespace DalbeTro.XDataService
{
    using System;
    using System.Collections.Generic;
    using System.Data.Services.Client;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Funq;
    using FenraVel.DataServiceClient;
    using FenraVel.DataServiceClient.Common;
    using FenraVel.DataServiceClient.Contracts;
    using FenraVel.DataServiceClient.SyncService;
    using FenraVel.DataServiceClient.SyncService.Contracts.InProcess;
    using FenraVel.DataServiceClient.SyncService.Settings.Base;
    using FenraVel.Contracts.Models.Activity;
    using FenraVel.Models.InProcessActivity.Base;

    public partial class SyncService : ISyncService
    {
        /// <summary>
        /// The child filter is applied before the query reaches the shared loader, which pages
        /// through results with this same context.
        /// </summary>
        public Task<IList<TInProcessActivity>> GetChildInProcessActivitiesInCloud<TActivity, TInProcessActivity, TS>(string userSessionId, Guid childId)
            where TActivity : IActivity, new()
            where TInProcessActivity : InProcessActivityBase<TActivity>, new()
            where TS : IChildInProcessServerActivity
        {
            var context = CreateContext(userSessionId);
            var syncEntitySettings = _serviceDIcontainer.Resolve<ISyncEntitySettings<TS>>();
            // The cast succeeds only if the settings' query stays a DataServiceQuery after Where;
            // otherwise an InvalidCastException is thrown here.
            var subquery = (DataServiceQuery<TS>)syncEntitySettings.GetQueryForContext(context).Where(c => c.ChildId == childId);

            return GetInProcessActivitiesInCloud<TActivity, TInProcessActivity, TS>(context, subquery);
        }

        private async Task<IList<TInProcessActivity>> GetInProcessActivitiesInCloud<TActivity, TInProcessActivity, TS>(FenraVelEntities context, DataServiceQuery<TS> subquery)
            where TActivity : IActivity, new()
            where TInProcessActivity : InProcessActivityBase<TActivity>, new()
            where TS : IInProcessServerActivity
        {
            var results = new List<TInProcessActivity>();
            var inProcessAdapter = _serviceDIcontainer.Resolve<IPOCOToDTOConverter<TS, TInProcessActivity>>();
            // Binding the collection to the context means loaded entities are tracked by it, and
            // Continuation reports whether the server sent a next-page link.
            var inProcessQuery = new DataServiceCollection<TS>(context);

            try
            {
                await Task.Run(() =>
                {
                    inProcessQuery.Load(subquery);
                }).ConfigureAwait(false);

                // Each Load appends to the same collection, so three pages of 100 entities end as
                // one collection of 300.
                while (inProcessQuery.Continuation != null)
                {
                    await Task.Run(() =>
                    {
                        inProcessQuery.Load(context.Execute<TS>(inProcessQuery.Continuation.NextLinkUri));
                    }).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }

            if (inProcessQuery.Count == 0)
            {
                // Nothing in-process to return.
                return results;
            }

            // Each server entity gets a fresh client object filled by the converter, so results
            // keep the server's order.
            foreach (var serverInProcess in inProcessQuery)
            {
                var clientInProcess = new TInProcessActivity();
                inProcessAdapter.ToPOCO(serverInProcess, clientInProcess);
                results.Add(clientInProcess);
            }
            return results;
        }

        public async Task<bool> GetHasUnassignedPumpingActivitiesFromServer(string userSessionId)
        {
            var context = CreateContext(userSessionId);
            // The operation answers with a sequence of bool, and only its first element is read.
            var query = context.CreateQuery<bool>("HasUnassignedPumpingActivities");

            var result = await Task.Run(() =>
            {
                return query.Execute();
            }).ConfigureAwait(false);

            // A null result, an empty sequence or a false first element all end as false.
            var series = result == null ? null : result.ToList();
            bool? hasUnassignedPumpingActivities = series == null ? (bool?)null : series.FirstOrDefault();

            return hasUnassignedPumpingActivities.HasValue && hasUnassignedPumpingActivities.Value;
        }
        
        public async Task MigrateUnassignedPumpingToFamily(string userSessionId, Guid familyId)
        {
            var context = CreateContext(userSessionId);
            // The handler adds the family id, in D format (hyphenated, no braces), to every
            // request this context sends. The context is local, so no other call gets the header.
            context.SendingRequest += (sender, args) => args.RequestHeaders["FamilyIdToAssignToPumping"] = familyId.ToString("D");
            var uri = new Uri(_serviceURI, "SyncService.svc/MigrateUnassignedPumpingToFamily");

            // We have to use an Execute() here instead of ExecuteMethod() because of this 
            // bug - https://github.com/Microsoft/WCF-Data-Services/issues/114
            var result = await Task.Run(() =>
            {
                // The awaited task completes when the request does, and any exception from Execute
                // reaches the caller.
                return context.Execute<string>(uri);
            }).ConfigureAwait(false);
        }
        
        public async Task AddMarketingTag(string userSessionId, string marketingTag)
        {
            var context = CreateContext(userSessionId);
            // The tag is sent as a raw header value and is not encoded or checked here.
            context.SendingRequest += (sender, args) => args.RequestHeaders["MarketingTag"] = marketingTag;
            var uri = new Uri(_serviceURI, "SyncService.svc/AddMarketingTagToUser");

            // We have to use an Execute() here instead of ExecuteMethod() because of this 
            // bug - https://github.com/Microsoft/WCF-Data-Services/issues/114
            var result = await Task.Run(() =>
            {
                return context.Execute<string>(uri);
            }).ConfigureAwait(false);
        }
        
        public async Task<SyncQueryResponse<FenraVel.Models.Event.Event>> GetHiddenEventsFromServer(string userSessionId, DateTime? lastSyncedOn)
        {
            var context = CreateContext(userSessionId);
            // Without a last sync time, the request carries no LastSyncedOn header. When a value
            // is given, it is formatted with the round-trip "O" pattern, which keeps full
            // precision.
            if (lastSyncedOn != null)
            {
                context.SendingRequest += (sender, args) => args.RequestHeaders["LastSyncedOn"] = lastSyncedOn.Value.ToString("O", CultureInfo.InvariantCulture);
            }

            var uri = new Uri(_serviceURI, "SyncService.svc/GetHiddenEvents");
            var serverResponse = await Task.Run(() =>
            {
                return context.Execute<FenraVel.DataServiceClient.SyncService.Event>(uri);
            }).ConfigureAwait(false);

            var dataServiceEvents = serverResponse.ToList();

            // An empty answer returns null rather than an empty response, so callers must check
            // for null.
            if (!dataServiceEvents.Any())
            {
                return null;
            }

            var eventAdapter = _serviceDIcontainer.Resolve<IPOCOToDTOConverter<FenraVel.DataServiceClient.SyncService.Event, FenraVel.Models.Event.Event>>();
            var eventsLoaded = new List<FenraVel.Models.Event.Event>();
            foreach (var dataServiceEvent in dataServiceEvents)
            {
                var evt = new FenraVel.Models.Event.Event();
                eventAdapter.ToPOCO(dataServiceEvent, evt);
                eventsLoaded.Add(evt);
            }

            // LastSyncedOn is the latest value among the returned events, ready to be passed back
            // on the next call.
            var result = new SyncQueryResponse<FenraVel.Models.Event.Event>
            {
                Entities = eventsLoaded,
                LastSyncedOn = dataServiceEvents.Max(e => e.LastSyncedOn),
            };

            return result;
        }
    }
}
