// Stand-in for the maker's cloud registration and sync services: what the OData client stand-in
// sends with SaveChanges and what the in-process service answers.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace System.Data.Services.Client.InProcessService
{
    internal enum ChangeKind
    {
        Add,
        Update,
        Delete
    }

    /// <summary>One insert, update or delete of a row in an entity set.</summary>
    internal sealed class Change
    {
        public ChangeKind Kind;
        public string Set;
        /// <summary>The stored row's key (null for an insert).</summary>
        public string Key;
        /// <summary>Name of the entity's class, kept with the row so related rows can be found by type.</summary>
        public string TypeName;
        /// <summary>The entity's plain values (null for a delete).</summary>
        public JObject Row;
    }

    /// <summary>An entity a link points at: a row inserted in the same save, a stored row, or just an Id.</summary>
    internal sealed class EntityRef
    {
        public Change Change;
        public string Set;
        public string Key;
        public string Id;
    }

    /// <summary>Sets From's foreign-key field to To's Id (or clears it when To is null).</summary>
    internal sealed class Link
    {
        public EntityRef From;
        public string ForeignKey;
        public EntityRef To;
    }

    internal sealed class ChangeResult
    {
        public int StatusCode;
        public Exception Error;
        /// <summary>The row as stored after the change.</summary>
        public JObject Row;
    }
}
