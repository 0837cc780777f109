/*
 * Upserts one client entity to the sync service and returns a SyncResponse instead of throwing.
 * The entity is looked up on the server by Id, or created and added to the context if not found.
 * The converter then copies client fields onto it before it is stamped with the writing instance
 * and time and saved. Each returned operation status is then checked. On success, LastSyncedOn is
 * finalized and the server state is copied back into the caller's client entity.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Contracts;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.Common;
using FenraVel.DataServiceClient.Contracts;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.DataServiceClient.SyncService.Contracts;
using FenraVel.DataServiceClient.SyncService.Settings.Base;

namespace DalbeTro.XDataService
{
    /// <summary>
    /// DataSyncService with platform specific implementations.
    /// </summary>
    public partial class SyncService : ISyncService
    {
        async Task<SyncResponse<T>> PostSingleAsync<T, TS>(PostParam<T> param) where T : IEntity where TS : IServerEntity, new()
        {
            bool isNewEntity = false;
            SyncResponse<T> response = new SyncResponse<T>();
            FenraVelEntities context = CreateContext(param.UserSessionId);

            var settings = _serviceDIcontainer.Resolve<ISyncEntitySettings<TS>>();
            IEnumerable<TS> result = null;
            TS serverEntity = default(TS);

            var subquery = settings.GetQueryForContext(context)
                                   .Where(a => a.Id == param.ClientEntity.Id);

            try
            {
                // The query is enumerated inside Task.Run, so the request runs within this try.
                result = await Task.Run(() => subquery.ToList()).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The inner exception is reported when present, otherwise the exception itself,
                // and the method returns before the context is changed.
                response.Exception = ex.InnerException ?? ex;
                return response;
            }

            serverEntity = result == null ? default(TS) : result.FirstOrDefault();

            // No matching row means this is an insert: a new TS is added under the settings'
            // entity set name, and isNewEntity later decides how LastSyncedOn is finalized.
            if (serverEntity == null)
            {
                serverEntity = new TS();
                context.AddObject(settings.ServerObjectName, serverEntity);
                isNewEntity = true;
            }

            var dtoConverter = _serviceDIcontainer.Resolve<IPOCOToDTOConverter<TS, T>>();
            dtoConverter.ToDTO(param.ClientEntity, serverEntity, context);

            // Records which app instance wrote last, and when.
            serverEntity.LastSyncedBy = param.InstanceId;
            serverEntity.LastSyncedOn = DateTime.UtcNow;

            context.UpdateObject(serverEntity);

            // Check DB update response
            DataServiceResponse dbSaveResponse = null;
            try
            {
                dbSaveResponse = await Task.Run(() => context.SaveChanges()).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                response.Exception = ex.InnerException ?? ex;
            }

            // A throwing SaveChanges leaves dbSaveResponse null and keeps its exception; otherwise
            // a NullReferenceException is set, so a null response never counts as success.
            if (dbSaveResponse == null)
            {
                if (response.Exception == null) response.Exception = new NullReferenceException("No response from context.SaveChanges");
            }
            else
            {
                foreach (OperationResponse change in dbSaveResponse)
                {
                    // Any status outside 200–299 marks failure; with several failing operations,
                    // the last one's error is the one kept.
                    if (change.StatusCode > 299 || change.StatusCode < 200)
                    {
                        response.Exception = change.Error;
                    }
                }

                if (response.Exception == null)
                {
                    if (!isNewEntity)
                    {
                        // For an update, the row is read back so the returned LastSyncedOn is the
                        // value the server holds rather than the local DateTime.UtcNow stamp.
                        var queryForLatest = settings.GetQueryForContext(context)
                                              .Where(a => a.Id == serverEntity.Id);

                        IEnumerable<TS> latestResult;
                        try
                        {
                            latestResult = await Task.Run(() => queryForLatest.ToList()).ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            response.Exception = ex.InnerException ?? ex;
                            // A failed read-back returns with IsSuccess false even though the save
                            // itself succeeded.
                            return response;
                        }

                        var latestEntity = latestResult.FirstOrDefault();

                        // If the read-back finds nothing, the local stamp is kept.
                        if (latestEntity != null)
                        {
                            serverEntity.LastSyncedOn = latestEntity.LastSyncedOn;
                        }
                    }
                    else
                    {
                        // A new entity is not read back; ToUniversalTime leaves a Utc-kind value
                        // unchanged and converts Local or Unspecified values from local time.
                        serverEntity.LastSyncedOn = serverEntity.LastSyncedOn.ToUniversalTime();
                    }

                    response.IsSuccess = true;
                    // The caller's own ClientEntity instance is overwritten from the server entity
                    // and returned as response.Entity.
                    dtoConverter.ToPOCO(serverEntity, param.ClientEntity);
                    response.Entity = param.ClientEntity;
                }
            }

            return response;
        }
    }
}
