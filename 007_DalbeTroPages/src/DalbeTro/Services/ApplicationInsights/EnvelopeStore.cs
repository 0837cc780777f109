using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite;

namespace DalbeTro.Services.ApplicationInsights
{
    /// <summary>
    /// A thread-safe wrapper over a single SQLite file; every operation after Dispose is a no-op or
    /// returns an empty result.
    /// </summary>
    public class EnvelopeStore : IDisposable
    {
        private readonly SQLiteConnection _db;
        private bool _disposed;
        private readonly object _lock = new object();

        /// <summary>
        /// Initializes a store with an OS‑appropriate default path so the
        /// store works on all platforms without passing an explicit path.
        /// </summary>
        public EnvelopeStore(string dbPath = null)
        {
            // A blank or whitespace path falls back to a file in the user's documents folder.
            string path = string.IsNullOrWhiteSpace(dbPath)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "offline_envelopes.db")
                : dbPath;

            // The true argument stores DateTime values as ticks, which lets the Timestamp
            // comparison in DeleteOlderThan work numerically.
            this._db = new SQLiteConnection(path, true);
            // CreateTable creates the table, or migrates it, and leaves existing rows in place.
            this._db.CreateTable<EnvelopeRecord>();
        }

        /// <summary>Persist a new record. No‑op after dispose.</summary>
        public void Insert(EnvelopeRecord record)
        {
            // The disposed check sits outside the lock, so a Dispose racing this call can still
            // close the connection first.
            if (_disposed)
                return;

            lock (_lock)
            { // Protect write path from simultaneous writes
                this._db.Insert(record);
            }
        }

        /// <summary>Unconditionally delete a single record. No‑op after dispose.</summary>
        public void Delete(EnvelopeRecord record)
        {
            if (_disposed)
                return;

            lock (_lock)
            { // Same protection for deletes
                this._db.Delete(record);
            }
        }

        /// <summary>Delete several records under one lock. No‑op after dispose.</summary>
        public void Delete(IEnumerable<EnvelopeRecord> records)
        {
            if (_disposed)
                return;

            lock (_lock)
            {
                // Rows are deleted one at a time with no transaction; a failure partway leaves the
                // earlier rows already deleted.
                foreach (var record in records)
                {
                    this._db.Delete(record);
                }
            }
        }

        /// <summary>
        /// Atomically increment the attempt counter for a record and either
        /// delete it (if it has reached <paramref name="maxAttempts"/>) or
        /// update it. No‑op after dispose.
        /// </summary>
        public int IncrementAttemptsAndReturn(EnvelopeRecord record, int maxAttempts)
        {
            if (_disposed)
                return record.Attempts;

            lock (_lock)
            { // Increment + conditional action under same lock
                // The counter changes in memory before anything is saved, so the caller's object
                // shows the new count even once the row is deleted.
                record.Attempts++;

                // With maxAttempts 500, the 500th failure deletes the row instead of saving the
                // count.
                if (record.Attempts >= maxAttempts)
                {
                    this._db.Delete(record);          // remove if limit reached
                }
                else
                {
                    this._db.Update(record);          // persist incremented counter
                }

                return record.Attempts;
            }
        }

        /// <summary>Return every stored record. Returns an empty list after dispose.</summary>
        public List<EnvelopeRecord> GetAll()
        {
            if (_disposed)
                return new List<EnvelopeRecord>();

            lock (_lock)
            { // Guard read‑while‑write
                return this._db.Table<EnvelopeRecord>().ToList();
            }
        }

        /// <summary>
        /// Delete records older than the specified UTC cutoff.
        /// No‑op after dispose.
        /// </summary>
        public void DeleteOlderThan(DateTime cutoff)
        {
            if (_disposed)
                return;

            lock (_lock)
            {
                // The table name must match the class name that SQLite-net uses by default.
                this._db.Execute("DELETE FROM EnvelopeRecord WHERE Timestamp < ?", cutoff);
            }
        }

        /// <summary>Return the current record count. Returns 0 after dispose.</summary>
        public int Count()
        {
            if (_disposed)
                return 0;

            lock (_lock)
            {
                return this._db.Table<EnvelopeRecord>().Count();
            }
        }

        public void Dispose()
        {
            if (this._disposed)
                return;

            // The flag is set before taking the lock, so new calls return early while any
            // operation already in progress finishes first.
            this._disposed = true;
            lock (this._lock)
            { // Ensure no operation is mid‑flight during closure
                this._db?.Dispose();
            }
        }
    }
}
