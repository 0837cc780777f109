using System;
using SQLite;

namespace DalbeTro.Services.ApplicationInsights
{
    /// <summary>
    /// One row in SQLite per serialized telemetry envelope that is waiting to be sent.
    /// </summary>
    public class EnvelopeRecord
    {
        /// <summary>Auto‑incremented primary key.</summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// JSON serialization of the telemetry item.
        /// </summary>
        public string EnvelopeJson { get; set; }

        /// <summary>UTC timestamp of when the record was persisted.</summary>
        public DateTime Timestamp { get; set; }

        /// <summary>Number of failed send attempts.</summary>
        public int Attempts { get; set; }
    }
}
