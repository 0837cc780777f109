/*
 * Builds data service contexts for the sync endpoint and sends a single client entity to the
 * server. ConfigureServerActivityTypes fills a map from client model types to generated server
 * entity types. CreateContext returns a context that adds session, API version, optional push
 * installation and optional last-sync headers to each outgoing request. PostActivity opens a new
 * context and resolves settings and a converter for the server type from the DI container. It
 * copies the client entity onto a new server entity, saves it as a batch and, on success, copies
 * the server's values back into the client entity. CompressForTransfer gzips a string and returns
 * it as Base64.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.Contracts;
using System.Data.Services.Client;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.DataServiceClient.SyncService.Contracts;
using FenraVel.DataServiceClient.Common;
using Funq;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Health;
using FenraVel.Models.BabyCare;
using FenraVel.Models.InProcessActivity;
using FenraVel.Models.Event;
using FenraVel.Models.Setting;
using FenraVel.DataServiceClient.SyncService.Settings.Base;
using System.Threading.Tasks;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Models.MilkBank;
using FenraVel.Models.Setting.MilkBank;


namespace DalbeTro.XDataService
{
    public partial class SyncService : ISyncService
    {
        /// <summary>
        /// Groups the session and instance identifiers, an optional last-sync time, and the user,
        /// family and child ids.
        /// </summary>
        public class QueryParameters
        {
            public string UserSessionId { get; set; }
            public string InstanceId { get; set; }
            public DateTime? LastSyncedOn { get; set; }

            public Guid UserId { get; set; }
            public Guid FamilyId { get; set; }
            public Guid ChildId { get; set; }
        }

        /// <summary>
        /// PostActivity reads UserSessionId, InstanceId and ClientEntity from this. ClientEntity is
        /// written back in place after a successful save.
        /// </summary>
        public class PostParam<T>
        {
            public string UserSessionId { get; set; }
            public string InstanceId { get; set; }
            public T ClientEntity { get; set; }
            public Guid ActivityIdToDelete { get; set; }
        }

        /// <summary>
        /// Each call replaces the dictionary, so earlier entries are discarded. Indexer assignment
        /// means a repeated key would overwrite its entry rather than throw.
        /// </summary>
        private void ConfigureServerActivityTypes()
        {
            _serverEntityTypeMapping = new Dictionary<Type, Type>();
            _serverEntityTypeMapping[typeof(BottleFeeding)] = typeof(FenraVel.DataServiceClient.SyncService.BottleFeeding);
            _serverEntityTypeMapping[typeof(BreastFeeding)] = typeof(FenraVel.DataServiceClient.SyncService.BreastFeeding);
            _serverEntityTypeMapping[typeof(Crying)] = typeof(FenraVel.DataServiceClient.SyncService.Crying);
            _serverEntityTypeMapping[typeof(DiaperChange)] = typeof(FenraVel.DataServiceClient.SyncService.DiaperChange);
            _serverEntityTypeMapping[typeof(Pumping)] = typeof(FenraVel.DataServiceClient.SyncService.Pumping);
            _serverEntityTypeMapping[typeof(Sleeping)] = typeof(FenraVel.DataServiceClient.SyncService.Sleeping);
            _serverEntityTypeMapping[typeof(SolidFoodFeeding)] = typeof(FenraVel.DataServiceClient.SyncService.SolidFoodFeeding);
            _serverEntityTypeMapping[typeof(TummyTime)] = typeof(FenraVel.DataServiceClient.SyncService.TummyTime);

            //Health
            _serverEntityTypeMapping[typeof(Allergy)] = typeof(FenraVel.DataServiceClient.SyncService.Allergy);
            _serverEntityTypeMapping[typeof(DoctorVisit)] = typeof(FenraVel.DataServiceClient.SyncService.DoctorVisit);
            _serverEntityTypeMapping[typeof(Illness)] = typeof(FenraVel.DataServiceClient.SyncService.Illness);
            _serverEntityTypeMapping[typeof(ManualVitalStat)] = typeof(FenraVel.DataServiceClient.SyncService.ManualVitalStat);
            _serverEntityTypeMapping[typeof(ManualVaccine)] = typeof(FenraVel.DataServiceClient.SyncService.ManualVaccine);
            _serverEntityTypeMapping[typeof(MedicineCabinet)] = typeof(FenraVel.DataServiceClient.SyncService.MedicineCabinet);
            _serverEntityTypeMapping[typeof(Milestone)] = typeof(FenraVel.DataServiceClient.SyncService.Milestone);
            _serverEntityTypeMapping[typeof(Supplement)] = typeof(FenraVel.DataServiceClient.SyncService.Supplement);

            _serverEntityTypeMapping[typeof(BathTime)] = typeof(FenraVel.DataServiceClient.SyncService.BathTime);
            _serverEntityTypeMapping[typeof(Massage)] = typeof(FenraVel.DataServiceClient.SyncService.Massage);
            _serverEntityTypeMapping[typeof(NailClipping)] = typeof(FenraVel.DataServiceClient.SyncService.NailClipping);
            _serverEntityTypeMapping[typeof(Playtime)] = typeof(FenraVel.DataServiceClient.SyncService.Playtime);
            _serverEntityTypeMapping[typeof(OralCare)] = typeof(FenraVel.DataServiceClient.SyncService.OralCare);
            _serverEntityTypeMapping[typeof(Outdoor)] = typeof(FenraVel.DataServiceClient.SyncService.Outdoor);
            _serverEntityTypeMapping[typeof(Reading)] = typeof(FenraVel.DataServiceClient.SyncService.Reading);


            _serverEntityTypeMapping[typeof(InProcessBreastFeeding)] = typeof(FenraVel.DataServiceClient.SyncService.InProcessBreastFeeding);
            _serverEntityTypeMapping[typeof(InProcessSleeping)] = typeof(FenraVel.DataServiceClient.SyncService.InProcessSleeping);

            _serverEntityTypeMapping[typeof(MarketingCampaignState)] = typeof(FenraVel.DataServiceClient.SyncService.MarketingCampaignState);
            _serverEntityTypeMapping[typeof(LiveEvent)] = typeof(FenraVel.DataServiceClient.SyncService.LiveEvent);

            _serverEntityTypeMapping[typeof(Event)] = typeof(FenraVel.DataServiceClient.SyncService.Event);

            //Setting
            _serverEntityTypeMapping[typeof(PolicyAcceptance)] = typeof(FenraVel.DataServiceClient.SyncService.PolicyAcceptance);
            _serverEntityTypeMapping[typeof(FamilySettings)] = typeof(FenraVel.DataServiceClient.SyncService.FamilySetting);
            // Client and server type names differ here. FamilySettings maps to FamilySetting, and
            // the milk bank types map to server types with an MB prefix.
            _serverEntityTypeMapping[typeof(MilkBankSettings)] = typeof(FenraVel.DataServiceClient.SyncService.MBSetting);
            _serverEntityTypeMapping[typeof(InventoryItem)] = typeof(FenraVel.DataServiceClient.SyncService.MBInventoryItem);
            _serverEntityTypeMapping[typeof(Transfer)] = typeof(FenraVel.DataServiceClient.SyncService.MBTransfer);
            _serverEntityTypeMapping[typeof(Withdrawal)] = typeof(FenraVel.DataServiceClient.SyncService.MBWithdrawal);

        }


        /// <summary>
        /// Without lastSyncedOn, the default null sends no LastSyncedOn header.
        /// </summary>
        private FenraVel.DataServiceClient.SyncService.FenraVelEntities CreateContext(string userSessionId, DateTime? lastSyncedOn = null)
        {
            // IgnoreMissingProperties lets the context read payloads that carry properties the
            // generated types lack. OverwriteChanges lets values returned by the server replace
            // those on tracked objects, which PostActivity depends on after saving.
            var context = new FenraVel.DataServiceClient.SyncService.FenraVelEntities(_serviceURI)
            {
                IgnoreMissingProperties = true,
                MergeOption = MergeOption.OverwriteChanges,
            };

            // The handler runs for every request made through this context. userSessionId and
            // lastSyncedOn are captured when CreateContext is called, but _pushInstallationId is
            // read from the field at request time.
            context.SendingRequest += (sender, args) =>
            {
                args.RequestHeaders["UserSessionId"] = userSessionId;
                args.RequestHeaders["ApiVersion"] = "1.1";
                if (!string.IsNullOrWhiteSpace(_pushInstallationId))
                {
                    args.RequestHeaders["PushInstallationId"] = _pushInstallationId;
                }

                // Both null and DateTime.MinValue leave the header out.
                if (lastSyncedOn != null && lastSyncedOn != default(DateTime))
                {
                    // The "O" round-trip format with the invariant culture keeps the text
                    // independent of the device locale and includes fractional seconds and the
                    // Kind offset.
                    args.RequestHeaders["LastSyncedOn"] =
                        lastSyncedOn.Value.ToString("O", CultureInfo.InvariantCulture);
                }
            };

            return context;
        }

        /// <summary>
        /// Encodes the string as UTF-8, gzips the bytes and returns the result as Base64 text.
        /// </summary>
        internal static string CompressForTransfer(string source)
        {
            var data = Encoding.UTF8.GetBytes(source);

            byte[] compressed;
            using (var ms = new MemoryStream())
            {
                // The GZipStream must be disposed before ms.ToArray so that its final block and
                // footer are flushed. Reading the stream inside this block would give truncated
                // data.
                using (var gz = new GZipStream(ms, CompressionMode.Compress))
                {
                    gz.Write(data, 0, data.Length);
                }

                compressed = ms.ToArray();
            }

            // Base64 output is 4/3 the size of its input, rounded up to whole 4-character groups.
            // For example, 30 compressed bytes become 40 characters.
            var compressedBase64Str = Convert.ToBase64String(compressed);

            return compressedBase64Str;
        }

        public async Task<SyncResponse<T>> PostActivity<T, TS>(PostParam<T> param)
            where T : IEntity
            where TS : IServerEntity, new()
        {
            var response = new SyncResponse<T>();
            // No lastSyncedOn is passed, so the post carries no LastSyncedOn header.
            var context = CreateContext(param.UserSessionId);

            var settings = _serviceDIcontainer.Resolve<ISyncEntitySettings<TS>>();
            var serverEntity = new TS();
            // The new entity is added under the entity set named by the settings before the
            // converter fills it, so the context tracks it as an insert.
            context.AddObject(settings.ServerObjectName, serverEntity);

            var adapter = _serviceDIcontainer.Resolve<IPOCOToDTOConverter<TS, T>>();

            // The converter copies ClientEntity's values onto serverEntity and is also given the
            // context.
            adapter.ToDTO(param.ClientEntity, serverEntity, context);

            serverEntity.LastSyncedBy = param.InstanceId;
            context.UpdateObject(serverEntity);

            DataServiceResponse saveResponse = null;

            try
            {
                // SaveChanges is synchronous, so Task.Run moves it off the caller's thread. The
                // Batch option sends the tracked changes in one batch request.
                saveResponse = await Task.Run(() => context.SaveChanges(SaveChangesOptions.Batch)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // One level of InnerException is unwrapped, so the stored exception is the inner
                // cause when there is one.
                response.Exception = ex.InnerException ?? ex;
            }

            // A null result with no caught exception still gets an exception, so Exception is set
            // on every path that does not reach IsSuccess.
            if (saveResponse == null)
            {
                if (response.Exception == null)
                {
                    response.Exception = new NullReferenceException("No response from context.SaveChanges");
                }
            }
            else
            {
                // Any operation outside 200–299 stores its Error, and a later failure overwrites
                // an earlier one. For example, with statuses 201 then 412, the 412 error is kept.
                foreach (var res in saveResponse)
                {
                    if (res.StatusCode > 299 || res.StatusCode < 200)
                    {
                        response.Exception = res.Error;
                    }
                }

                if (response.Exception == null)
                {
                    response.IsSuccess = true;
                    // ToUniversalTime treats a value of Kind Unspecified as local time before
                    // converting it.
                    serverEntity.LastSyncedOn = serverEntity.LastSyncedOn.ToUniversalTime();
                    // Server values are written into the caller's ClientEntity instance, and that
                    // same object is returned as Entity.
                    adapter.ToPOCO(serverEntity, param.ClientEntity);
                    response.Entity = param.ClientEntity;
                }
            }


            // Exceptions from SaveChanges end up in the response. Failures in Resolve or ToDTO
            // happen before the try block and propagate to the caller.
            return response;
        }
    }
}
