/*
 * Buffers Application Insights telemetry in a local SQLite store and posts it to an ingestion
 * endpoint, so items survive periods without network. Send serializes each item through the SDK's
 * internal JSON serializer, which is located once by reflection, stores the record, then tries to
 * post it alone. Flush prunes old records and posts the rest newest-first in batches. Send and
 * Flush both hold one semaphore, so neither runs its store writes, posts or cooldown updates while
 * the other is running. A failed post adds an attempt to each record involved, deleting it at the
 * limit, and starts an escalating cooldown that both paths respect until a later post succeeds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.Implementation;

using System.Reflection; 

using FenraVel.Contracts.Services.DeviceInfo;

namespace DalbeTro.Services.ApplicationInsights
{
    public class ReflectionEnvelopeTelemetryChannel : ITelemetryChannel, IDisposable
    {
        private readonly IDeviceInfoService _deviceInfoService;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Created by the constructor and disposed with the channel.
        /// </summary>
        protected readonly EnvelopeStore _store;
        private const string AiEndpoint = "https://dc.services.visualstudio.com/v2/track";
        /// <summary>
        /// Flush groups up to five envelopes per POST; for example, 12 pending records go out as
        /// batches of 5, 5 and 2.
        /// </summary>
        private const int BatchSize = 5;
        /// <summary>
        /// At the start of each Flush, records stamped more than 100 days before now are deleted
        /// whether or not they were ever sent.
        /// </summary>
        private const int RetentionDays = 100;
        /// <summary>
        /// The store deletes a record once its failed-post count reaches this value, instead of
        /// updating it.
        /// </summary>
        private const int MaxAttempts = 500;
        /// <summary>
        /// A POST still running after this many seconds is cancelled, and the cancellation counts
        /// as a failure.
        /// </summary>
        private const int TimeoutSeconds = 30;
        /// <summary>
        /// Counts failed posts since the last success and picks the cooldown length; it is only
        /// changed while _sendSemaphore is held.
        /// </summary>
        private int _consecutiveFailures;
        /// <summary>
        /// DateTime.MinValue means no cooldown is active.
        /// </summary>
        private DateTime _nextEarliestSendTime = DateTime.MinValue;
        /// <summary>
        /// A single permit, so only one Send or Flush runs at a time.
        /// </summary>
        private readonly SemaphoreSlim _sendSemaphore = new SemaphoreSlim(1, 1);
        private bool _disposed = false;
        private readonly object _disposeLock = new object();

        // ---------- Cached reflection handles ----------
        private static MethodInfo _serializeMethod;
        /// <summary>
        /// Static, so all instances share these handles, and each constructor sets them again.
        /// </summary>
        private static Type _serializerType;
        // ------------------------------------------------

        public bool ForceOffline { get; set; } = false;

        public bool? DeveloperMode { get; set; } = false;

        /// <summary>
        /// Falls back to AiEndpoint when blank and is read on every post, so changing it redirects
        /// later sends.
        /// </summary>
        public string EndpointAddress { get; set; }

        /// <summary>
        /// Used only to emit warning traces about records that keep failing.
        /// </summary>
        private readonly TelemetryClient _telemetryClient;

        /// <summary>
        /// Throws ArgumentNullException for a null device service or client; a null dbPath makes
        /// the store use its default file path.
        /// </summary>
        public ReflectionEnvelopeTelemetryChannel(string endpointAddress, IDeviceInfoService deviceInfoService, TelemetryClient telemetryClient, string dbPath = null)
        {
            EndpointAddress = string.IsNullOrWhiteSpace(endpointAddress) ? AiEndpoint : endpointAddress;
            _deviceInfoService = deviceInfoService ?? throw new ArgumentNullException(nameof(deviceInfoService));
            _telemetryClient = telemetryClient ?? throw new ArgumentNullException(nameof(telemetryClient));

            _httpClient = new HttpClient();
            _store = new EnvelopeStore(dbPath);

            PrepareReflection();
        }

        /// <summary>
        /// The lock and flag make repeated calls no-ops.
        /// </summary>
        public void Dispose()
        {
            lock (_disposeLock)
            {
                if (this._disposed)
                    return;

                this._disposed = true;
                _httpClient?.Dispose();
                _sendSemaphore?.Dispose();
                _store?.Dispose();
            }
        }

        public void Send(ITelemetry item)
        {
            if (_disposed)
                return;

            // build the envelope JSON
            var innerJson = SerializeTelemetryToFinalEnvelope(item);
            // Null means the reflection lookup failed or the serializer threw; the item is then
            // dropped without being stored.
            if (string.IsNullOrEmpty(innerJson))
                return;

            // persist it so nothing is lost
            var record = new EnvelopeRecord
            {
                EnvelopeJson = innerJson,
                Timestamp = DateTime.UtcNow,
                Attempts = 0
            };

            // Blocks the caller until any running Send or Flush finishes, which can include a POST
            // of up to TimeoutSeconds.
            _sendSemaphore.Wait();
            try
            {
                // Stored before the attempt, so a failed post leaves it for Flush to retry.
                _store.Insert(record);

                // opportunistic path: if online, try to send this single item now
                if (IsNetworkAvailable() && !IsInCooldown())
                {
                    // On success the record is deleted and the cooldown is cleared; on failure the
                    // cooldown grows.
                    if (!AttemptSendSingleItem(record))
                        ScheduleNextCooldown();
                    else
                        ResetCooldown();
                }
            }
            finally
            {
                _sendSemaphore.Release();
            }
        }

        // Sends all pending records, newest first, in batches
        public void Flush()
        {
            if (_disposed)
                return;

            _sendSemaphore.Wait();
            try
            {
                // 1) remove older than RetentionDays
                _store.DeleteOlderThan(DateTime.UtcNow.AddDays(-RetentionDays));

                // 2) take newest N by Id (descending)
                List<EnvelopeRecord> all = _store.GetAll();
                // Ids auto-increment, so descending Id puts the most recently inserted records
                // first.
                var newestFirst = all.OrderByDescending(r => r.Id).ToList();
                if (newestFirst.Count == 0)
                    return;

                // When offline or cooling down, nothing is sent and every record stays for a later
                // Flush.
                if (IsNetworkAvailable() && !IsInCooldown())
                {
                    // send batches of up to 5 from newest to oldest
                    for (int i = 0; i < newestFirst.Count; i += BatchSize)
                    {
                        // For example, with i = 5 this takes the sixth to tenth newest records.
                        var batch = newestFirst.Skip(i).Take(BatchSize).ToList();

                        // per-record attempt counting is handled inside AttemptSendBatch
                        bool sent = AttemptSendBatch(batch);

                        // The first failed batch ends the flush; older records are left for a
                        // Flush after the cooldown expires.
                        if (!sent)
                        {
                            ScheduleNextCooldown();
                            return;   // wait until cooldown elapsed
                        }

                        ResetCooldown();
                    }
                }
            }
            finally
            {
                _sendSemaphore.Release();
            }
        }

        /// <summary>
        /// Reads the count without taking _sendSemaphore.
        /// </summary>
        public int GetLocalRecordCount() => _disposed ? 0 : _store.Count();

        // Send single record (one envelope) — used optimistically for new items
        private bool AttemptSendSingleItem(EnvelopeRecord record)
        {
            // The endpoint takes a JSON array of envelopes, so a single envelope is wrapped in
            // brackets.
            var payload = "[" + record.EnvelopeJson + "]";
            // Runs the async post on the thread pool and blocks this thread on its result.
            bool sent = Task.Run(async () => await SendBatchAsync(payload)).GetAwaiter().GetResult();

            if (sent)
            {
                _store.Delete(record);
                return true;
            }
            else
            {
                // At MaxAttempts the store deletes the record instead of updating it.
                var attempts = _store.IncrementAttemptsAndReturn(record, MaxAttempts);
                LogFailureThresholds(attempts, record.Id);
                return false;
            }
        }

        // Send a batch: build an array-of-envelopes payload and POST once
        private bool AttemptSendBatch(List<EnvelopeRecord> batch)
        {
            // Builds a comma-separated array; three envelopes a, b and c become "[a,b,c]".
            var sb = new StringBuilder();
            sb.Append("[");
            for (int i = 0; i < batch.Count; i++)
            {
                sb.Append(batch[i].EnvelopeJson);
                if (i < batch.Count - 1) sb.Append(",");
            }
            sb.Append("]");

            var payload = sb.ToString();

            bool success = Task.Run(async () => await SendBatchAsync(payload))
                .GetAwaiter()
                .GetResult();

            if (success)
            {
                _store.Delete(batch);
            }
            else
            {
                // update attempts for each record in the batch (so counts reflect batch attempt)
                foreach (var r in batch)
                {
                    // Each record in a failed batch is charged one attempt for the shared POST.
                    var attempts = _store.IncrementAttemptsAndReturn(r, MaxAttempts);
                    LogFailureThresholds(attempts, r.Id);
                }
            }
            return success;
        }

        // ---------- Cooldown helpers (based on consecutive failed HTTP attempts) ----------
        private bool IsInCooldown() => DateTime.UtcNow < _nextEarliestSendTime;

        private void ScheduleNextCooldown()
        {
            // For example, the third consecutive failure gives a 30-second cooldown, and the
            // thirteenth and later ones give 6 hours.
            _consecutiveFailures++;
            var delay = ComputeCooldown(_consecutiveFailures);
            _nextEarliestSendTime = DateTime.UtcNow.Add(delay);
        }

        private void ResetCooldown()
        {
            _consecutiveFailures = 0;
            _nextEarliestSendTime = DateTime.MinValue;
        }

        /// <summary>
        /// Maps the consecutive-failure count to a delay that grows from 5 seconds to 6 hours.
        /// </summary>
        private TimeSpan ComputeCooldown(int failures) => failures switch
        {
            1 => TimeSpan.FromSeconds(5),
            2 => TimeSpan.FromSeconds(15),
            3 => TimeSpan.FromSeconds(30),
            4 => TimeSpan.FromMinutes(1),
            5 => TimeSpan.FromMinutes(2),
            6 => TimeSpan.FromMinutes(5),
            7 => TimeSpan.FromMinutes(10),
            8 => TimeSpan.FromMinutes(20),
            9 => TimeSpan.FromMinutes(40),
            10 => TimeSpan.FromHours(1),
            11 => TimeSpan.FromHours(2),
            12 => TimeSpan.FromHours(4),
            _ => TimeSpan.FromHours(6)
        };

        // Log trace every 100 attempts and just before final removal at 500
        private void LogFailureThresholds(int attempts, int recordId)
        {
            // Fires at 100, 200, 300 and 400; 500 is excluded because the record is deleted at
            // that count.
            if (attempts % 100 == 0 && attempts < MaxAttempts && attempts != 0)   // 100 / 200 / 300 / 400
            {
                // Fire-and-forget on the thread pool, so logging never blocks the send path.
                Task.Run(() => _telemetryClient.TrackTrace($"Telemetry record {recordId} has reached {attempts} attempts.", Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Warning));
            }

            // 499 is the last failure before deletion at MaxAttempts.
            if (attempts == 499)
            {
                Task.Run(() => _telemetryClient.TrackTrace($"Telemetry record {recordId} is about to be removed. Attempts={attempts}.", Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Warning));
            }
        }
        // ------------------------------------------------------------------

        protected virtual async Task<bool> SendBatchAsync(string payload)
        {
            // With ForceOffline set, the call returns failure without posting, and the caller
            // treats it like any other failed send.
            if (_disposed || ForceOffline)
                return false;

            try
            {
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(TimeoutSeconds));
                var content = new StringContent(payload, Encoding.UTF8, "application/json");

                // EndpointAddress must be the ".../v2/track" URI
                HttpResponseMessage response = await _httpClient.PostAsync(EndpointAddress, content, cts.Token).ConfigureAwait(false);

                // Any non-success status counts as a failure for the whole payload.
                return response.IsSuccessStatusCode;
            }
            catch
            {
                // Exceptions, including the timeout's cancellation, are reported as failure.
                return false;
            }
        }

        private bool IsNetworkAvailable()
        {
            if (ForceOffline)
                return false;

            try
            {
                // A null service, or a property that throws, counts as offline.
                return _deviceInfoService?.IsNetworkAvailable ?? false;
            }
            catch
            {
                return false;
            }
        }

        private string SerializeTelemetryToFinalEnvelope(ITelemetry item)
        {
            if (_serializerType == null || _serializeMethod == null)
                return null;

            try
            {
                // Null target because the serializer method is static.
                return (string)_serializeMethod.Invoke(null, new object[] { item });
            }
            catch
            {
                return null;
            }
        }

        private void PrepareReflection()
        {
            try
            {
                // Looks up the serializer type by its full name in the SDK assembly; if it is
                // absent, both handles stay null and Send drops every item.
                _serializerType = typeof(TelemetryConfiguration)
                    .Assembly
                    .GetType("Microsoft.ApplicationInsights.Extensibility.Implementation.JsonSerializer");

                if (_serializerType != null)
                {
                    // Finds the static non-public overload that takes a single ITelemetry.
                    _serializeMethod = _serializerType.GetMethod(
                        "SerializeAsString",
                        BindingFlags.Static | BindingFlags.NonPublic,
                        null,
                        new[] { typeof(ITelemetry) },
                        null
                    );
                }
            }
            catch
            {
                _serializerType = null;
                _serializeMethod = null;
            }
        }
    }
}
