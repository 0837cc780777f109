// Stand-in for the maker's cloud registration and sync services: a small in-process replacement
// that the OData client stand-in sends its requests to. Rows are the entities the code adds, kept
// per entity-set name (RowStore); it needs none of the app's types and reads entities by their
// property names. A user is registered by its auth provider and token and gets a session id;
// every later request is scoped to that session's user and the families linked to it.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace System.Data.Services.Client.InProcessService
{
    internal static partial class CloudService
    {
        /// <summary>One request at a time, so a save is all-or-nothing for readers.</summary>
        private static readonly object Gate = new object();

        internal const string Sessions = "_Sessions";
        internal const string Identities = "_Identities";

        /// <summary>
        /// Answers a query: a service operation computed from the stored rows, or the caller's rows of
        /// an entity set with the asked-for related rows nested under their navigation names.
        /// </summary>
        public static List<JToken> Query(Uri service, string resource, Type elementType, IList<string> expands, IDictionary<string, string> headers)
        {
            lock (Gate)
            {
                var store = new RowStore();
                var request = new Request(store, headers, elementType);
                Func<Request, IEnumerable<JToken>> operation;
                if (Operations.TryGetValue(resource, out operation))
                {
                    var answer = operation(request).ToList();
                    store.Commit();
                    return answer;
                }
                var caller = request.Caller;
                if (caller.UserId == null && caller.Identity != null)
                {
                    // A signed-in account that has not registered yet: nothing is its own.
                    return new List<JToken>();
                }
                if (caller.UserId == null)
                {
                    throw new DataServiceQueryException("An error occurred while processing this request.",
                        new DataServiceClientException("Unauthorized: no valid session.", 401));
                }
                var since = request.Time("LastSyncedOn");
                var rows = store.Set(resource)
                    .Where(r => caller.CanSee(resource, r))
                    .Where(r => since == null || r["LastSyncedOn"] == null || Time(r["LastSyncedOn"]) > since)
                    .Select(r => Expand(store, caller, r, elementType, expands))
                    .Cast<JToken>()
                    .ToList();
                return rows;
            }
        }

        /// <summary>
        /// Applies the adds, updates, deletes and links of one SaveChanges, all or none. New rows get
        /// their server values: an Id where it is empty, CreatedOn, LastSyncedOn; updates get a new
        /// LastSyncedOn. A row to update or delete that the caller cannot see answers 404.
        /// </summary>
        public static Dictionary<Change, ChangeResult> Save(Uri service, IDictionary<string, string> headers, List<Change> changes, List<Link> links)
        {
            lock (Gate)
            {
                var store = new RowStore();
                var request = new Request(store, headers, null);
                var caller = request.Caller;
                var now = Stamp(DateTime.UtcNow);
                var results = new Dictionary<Change, ChangeResult>();
                // Only a signed-in user, or one registering itself with its auth token, may write.
                var registering = caller.UserId == null && caller.Identity != null && changes.Any(c => c.Kind == ChangeKind.Add && c.Set == "Users");
                foreach (var change in changes)
                {
                    var result = new ChangeResult();
                    results[change] = result;
                    if (caller.UserId == null && !registering)
                    {
                        Fail(result, 401, "Unauthorized: no valid session.");
                        continue;
                    }
                    if (change.Kind == ChangeKind.Add)
                    {
                        var row = AsStored(change.Row);
                        if (row["Id"] != null && (row["Id"].Type == JTokenType.Null || (string)row["Id"] == Guid.Empty.ToString()))
                        {
                            row["Id"] = Guid.NewGuid().ToString();
                        }
                        var key = row["Id"] != null ? (string)row["Id"] : Guid.NewGuid().ToString();
                        if (ExistsAt(store, changes, results, change, key))
                        {
                            Fail(result, 409, "A row with key " + key + " already exists in " + change.Set + ".");
                            continue;
                        }
                        if (row["CreatedOn"] != null && IsUnset(row["CreatedOn"]))
                        {
                            row["CreatedOn"] = now;
                        }
                        if (row["LastSyncedOn"] != null)
                        {
                            row["LastSyncedOn"] = now;
                        }
                        row[EntityModel.KeyField] = key;
                        row[EntityModel.SetField] = change.Set;
                        row[EntityModel.TypeField] = change.TypeName;
                        if (change.Set == "ShareFamilyUsers" && Str(row, "InviteCode") == null)
                        {
                            // The service gives a new invite its code, the one the invited user joins by.
                            row["InviteCode"] = NewInviteCode(store);
                        }
                        result.Row = row;
                        result.StatusCode = 201;
                    }
                    else
                    {
                        var stored = ExistsAt(store, changes, results, change, change.Key) ? store.Find(change.Set, change.Key) : null;
                        if (stored == null || !caller.CanSee(change.Set, stored))
                        {
                            Fail(result, 404, "Resource not found for the segment '" + change.Set + "'.");
                            continue;
                        }
                        var row = (JObject)stored.DeepClone();
                        if (change.Kind == ChangeKind.Update)
                        {
                            foreach (var field in AsStored(change.Row).Properties())
                            {
                                row[field.Name] = field.Value.DeepClone();
                            }
                            if (row["LastSyncedOn"] != null)
                            {
                                row["LastSyncedOn"] = now;
                            }
                        }
                        result.Row = row;
                        result.StatusCode = 204;
                    }
                }

                foreach (var link in links)
                {
                    var from = link.From.Change;
                    if (from == null || results[from].Row == null)
                    {
                        continue;
                    }
                    results[from].Row[link.ForeignKey] = link.To == null ? JValue.CreateNull() : (JToken)IdOf(store, link.To, results);
                }

                if (results.Values.Any(r => r.Error != null))
                {
                    foreach (var result in results.Values.Where(r => r.Error == null))
                    {
                        Fail(result, 424, "Not applied: another operation of the request failed.");
                    }
                    return results;
                }

                foreach (var change in changes)
                {
                    var row = results[change].Row;
                    var rows = store.Set(change.Set);
                    var key = (string)row[EntityModel.KeyField];
                    rows.RemoveAll(r => (string)r[EntityModel.KeyField] == key);
                    if (change.Kind != ChangeKind.Delete)
                    {
                        rows.Add(row);
                    }
                    store.Changed(change.Set);
                }
                if (registering)
                {
                    Register(store, caller, results.Values.Select(r => r.Row).First(r => (string)r[EntityModel.SetField] == "Users"));
                }
                store.Commit();
                return results;
            }
        }

        /// <summary>
        /// Whether a row with the key is there when the change runs: the operations of a save run in
        /// order, so a row deleted earlier in it is gone and one added earlier is there.
        /// </summary>
        private static bool ExistsAt(RowStore store, List<Change> changes, Dictionary<Change, ChangeResult> results, Change change, string key)
        {
            var exists = store.Find(change.Set, key) != null;
            foreach (var earlier in changes.TakeWhile(c => c != change))
            {
                var result = results[earlier];
                if (earlier.Set == change.Set && result.Row != null && (string)result.Row[EntityModel.KeyField] == key)
                {
                    exists = earlier.Kind != ChangeKind.Delete;
                }
            }
            return exists;
        }

        /// <summary>A new user becomes the owner of the identity it registered with, and gets its first session.</summary>
        private static void Register(RowStore store, Caller caller, JObject user)
        {
            var userId = (string)user["Id"] ?? (string)user[EntityModel.KeyField];
            store.Set(Identities).RemoveAll(r => (string)r[EntityModel.KeyField] == caller.Identity);
            store.Set(Identities).Add(new JObject { { EntityModel.KeyField, caller.Identity }, { "UserId", userId }, { "Token", caller.Token } });
            store.Changed(Identities);
            if (user["SessionId"] != null)
            {
                user["SessionId"] = NewSession(store, userId, caller.Identity);
            }
        }

        /// <summary>A short code that no stored share holds yet.</summary>
        private static string NewInviteCode(RowStore store)
        {
            string code;
            do code = Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            while (store.Set("ShareFamilyUsers").Any(s => Same(Str(s, "InviteCode"), code)));
            return code;
        }

        internal static string NewSession(RowStore store, string userId, string identity)
        {
            var sessionId = Guid.NewGuid().ToString("N");
            store.Set(Sessions).Add(new JObject
            {
                { EntityModel.KeyField, sessionId },
                { "UserId", userId },
                { "Identity", identity },
                { "CreatedOn", Stamp(DateTime.UtcNow) },
            });
            store.Changed(Sessions);
            return sessionId;
        }

        private static JToken IdOf(RowStore store, EntityRef target, Dictionary<Change, ChangeResult> results)
        {
            JObject row = null;
            if (target.Change != null && results.ContainsKey(target.Change))
            {
                row = results[target.Change].Row;
            }
            if (row == null && target.Set != null)
            {
                row = store.Find(target.Set, target.Key);
            }
            if (row != null)
            {
                return new JValue(RowId(row));
            }
            return target.Id == null ? JValue.CreateNull() : new JValue(target.Id);
        }

        private static void Fail(ChangeResult result, int status, string message)
        {
            result.StatusCode = status;
            result.Error = new DataServiceClientException(message, status);
            result.Row = null;
        }

        /// <summary>
        /// Copies a row and nests the related rows of each expand path under its navigation name: a
        /// collection holds the rows whose &lt;Type&gt;Id names this row, a reference is the row whose Id
        /// this row's &lt;Name&gt;Id holds.
        /// </summary>
        private static JObject Expand(RowStore store, Caller caller, JObject row, Type type, IEnumerable<string> paths)
        {
            var copy = (JObject)row.DeepClone();
            if (type == null || paths == null)
            {
                return copy;
            }
            foreach (var group in paths.Select(p => p.Split(new[] { '/' }, 2)).GroupBy(p => p[0]))
            {
                var property = EntityModel.Property(type, group.Key);
                if (property == null)
                {
                    continue;
                }
                var rest = group.Where(p => p.Length > 1).Select(p => p[1]).ToList();
                var elementType = EntityModel.CollectionElementType(property.PropertyType);
                if (elementType != null)
                {
                    var foreignKey = ForeignKeyTo(elementType, type);
                    var related = RowsOfType(store, elementType).Where(r => Same(Str(r, foreignKey), RowId(row)));
                    copy[group.Key] = new JArray(related.Select(r => Expand(store, caller, r, elementType, rest)));
                }
                else if (EntityModel.IsReferenceNavigation(property))
                {
                    JObject target = null;
                    if (row[group.Key + "Id"] != null)
                    {
                        target = RowsOfType(store, property.PropertyType).FirstOrDefault(r => Same(RowId(r), Str(row, group.Key + "Id")));
                    }
                    else
                    {
                        var back = ForeignKeyTo(property.PropertyType, type);
                        target = RowsOfType(store, property.PropertyType).FirstOrDefault(r => Same(Str(r, back), RowId(row)));
                    }
                    if (target != null)
                    {
                        copy[group.Key] = Expand(store, caller, target, property.PropertyType, rest);
                    }
                }
            }
            return copy;
        }

        /// <summary>The field of a related type that names its owner: &lt;Nav&gt;Id for a reference back to the owner, else &lt;Owner&gt;Id.</summary>
        private static string ForeignKeyTo(Type related, Type owner)
        {
            var back = EntityModel.Properties(related).FirstOrDefault(p => p.PropertyType == owner);
            return EntityModel.Property(related, owner.Name + "Id") == null && back != null ? back.Name + "Id" : owner.Name + "Id";
        }

        /// <summary>Stored rows of an entity type, in whichever sets they were added to (found by the type name kept with each row).</summary>
        private static IEnumerable<JObject> RowsOfType(RowStore store, Type type)
        {
            return store.OfType(type.Name);
        }

        /// <summary>A row as it reads back from disk (ids and dates as text), so stored and new rows compare alike.</summary>
        private static JObject AsStored(JObject row)
        {
            using (var reader = new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(row.ToString(Newtonsoft.Json.Formatting.None)))
            {
                DateParseHandling = Newtonsoft.Json.DateParseHandling.None,
                FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal,
            })
            {
                return JObject.Load(reader);
            }
        }

        /// <summary>The row's Id; a row whose class has no Id is known by the key the service gave it.</summary>
        internal static string RowId(JObject row)
        {
            return Str(row, "Id") ?? (string)row[EntityModel.KeyField];
        }

        /// <summary>A field's value as text; null when it is missing, null, or the empty id.</summary>
        internal static string Str(JObject row, string field)
        {
            var token = row == null ? null : row[field];
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            var value = token is JValue ? ((JValue)token).Value : null;
            var text = value is string ? (string)value
                : value is bool ? ((bool)value ? "true" : "false")
                : value is IFormattable ? ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture)
                : token.ToString(Newtonsoft.Json.Formatting.None);
            // An empty id names nothing (a relation not set).
            return text == EmptyId ? null : text;
        }

        private static readonly string EmptyId = Guid.Empty.ToString();

        internal static bool Same(string a, string b)
        {
            return a != null && b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        internal static DateTime? Time(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            return ParseTime(token.Type == JTokenType.String ? (string)token : token.ToString());
        }

        internal static DateTime? ParseTime(string text)
        {
            DateTime value;
            if (text != null && DateTime.TryParse(text.Trim().Trim('"'), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
            {
                return value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : DateTime.SpecifyKind(value, DateTimeKind.Utc);
            }
            return null;
        }

        internal static JToken Stamp(DateTime utc)
        {
            return JToken.FromObject(utc, EntityModel.Json);
        }

        private static bool IsUnset(JToken token)
        {
            var time = Time(token);
            return time == null || time.Value == DateTime.MinValue;
        }
    }
}
