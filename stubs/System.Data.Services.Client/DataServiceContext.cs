// Stand-in for System.Data.Services.Client (the OData client): DataServiceContext, which builds
// queries, tracks the entities it has read or been given, and sends changes with SaveChanges.
// Requests never leave the process: they go to the in-process replacement of the cloud service
// (InProcessService/CloudService.cs); the service address only names which service is meant.
using System.Collections;
using System.Collections.Generic;
using System.Data.Services.Client.InProcessService;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using Newtonsoft.Json.Linq;

namespace System.Data.Services.Client
{
    /// <summary>
    /// Keeps every tracked entity in _entries, queues adds, updates and deletes in _pending and
    /// links in _links, and turns them into one Change list that CloudService.Save applies
    /// together. Reads go through Fetch to CloudService.Query, then Track. Identity is by reference
    /// only, so under AppendOnly an entity read twice becomes two tracked objects, unlike the real
    /// client, which hands back the instance it already tracks.
    /// </summary>
    public class DataServiceContext
    {
        private readonly Dictionary<object, EntityEntry> _entries = new Dictionary<object, EntityEntry>(ReferenceComparer.Instance);
        private readonly List<EntityEntry> _pending = new List<EntityEntry>();
        private readonly List<LinkEntry> _links = new List<LinkEntry>();

        public DataServiceContext(Uri serviceRoot)
        {
            if (serviceRoot == null)
            {
                throw new ArgumentNullException("serviceRoot");
            }
            BaseUri = serviceRoot;
            MergeOption = MergeOption.AppendOnly;
        }

        public Uri BaseUri { get; private set; }

        /// <summary>
        /// Never read in this stub, since fields a class lacks are always skipped. The real client
        /// throws on such fields unless this is true.
        /// </summary>
        public bool IgnoreMissingProperties { get; set; }

        public MergeOption MergeOption { get; set; }

        /// <summary>Raised before every request, so handlers can add headers.</summary>
        public event EventHandler<SendingRequestEventArgs> SendingRequest;

        public DataServiceQuery<T> CreateQuery<T>(string entitySetName)
        {
            return new DataServiceQuery<T>(this, entitySetName, null, null);
        }

        /// <summary>Runs a request given by its address: an entity set or a service operation.</summary>
        public IEnumerable<T> Execute<T>(Uri requestUri)
        {
            if (requestUri == null)
            {
                throw new ArgumentNullException("requestUri");
            }
            if (!requestUri.IsAbsoluteUri)
            {
                requestUri = new Uri(BaseUri, requestUri);
            }
            var resource = requestUri.AbsolutePath.TrimEnd('/');
            resource = resource.Substring(resource.LastIndexOf('/') + 1);
            var expands = new List<string>();
            foreach (var part in requestUri.Query.TrimStart('?').Split('&'))
            {
                if (part.StartsWith("$expand=", StringComparison.Ordinal))
                {
                    expands.AddRange(Uri.UnescapeDataString(part.Substring(8)).Split(',').Where(e => e.Length > 0));
                }
            }
            var built = new List<KeyValuePair<object, JObject>>();
            var results = Fetch(requestUri, resource, typeof(T), expands)
                .Select(token => (T)EntityModel.Materialize(typeof(T), token, built))
                .ToList();
            Track(built, results.Cast<object>());
            return results;
        }

        public IEnumerable<T> Execute<T>(DataServiceQueryContinuation<T> continuation)
        {
            if (continuation == null)
            {
                throw new ArgumentNullException("continuation");
            }
            return Execute<T>(continuation.NextLinkUri);
        }

        public void AddObject(string entitySetName, object entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            if (_entries.ContainsKey(entity))
            {
                throw new InvalidOperationException("The context is already tracking the entity.");
            }
            var entry = new EntityEntry { Entity = entity, Set = entitySetName, State = EntityState.Added };
            _entries[entity] = entry;
            _pending.Add(entry);
        }

        public void UpdateObject(object entity)
        {
            var entry = Entry(entity);
            if (entry.State == EntityState.Unchanged)
            {
                entry.State = EntityState.Modified;
                _pending.Add(entry);
            }
        }

        public void DeleteObject(object entity)
        {
            var entry = Entry(entity);
            if (entry.State == EntityState.Added)
            {
                // Never sent: forgetting it is enough.
                _entries.Remove(entity);
                _pending.Remove(entry);
                _links.RemoveAll(l => ReferenceEquals(l.Source, entity) || ReferenceEquals(l.Target, entity));
                return;
            }
            if (entry.State == EntityState.Unchanged)
            {
                _pending.Add(entry);
            }
            entry.State = EntityState.Deleted;
        }

        /// <summary>
        /// Relates target to source through source's collection navigation property. The relation is
        /// sent by SaveChanges, when both ends are tracked (an end may be added after the call).
        /// </summary>
        public void AddLink(object source, string sourceProperty, object target)
        {
            // The real client throws InvalidOperationException at this call when either end is
            // untracked. Here nothing is checked until SaveChanges, which drops a link whose
            // target is still untracked.
            CheckLink(source, sourceProperty, target);
            _links.Add(new LinkEntry { Source = source, Property = sourceProperty, Target = target, IsReference = false });
        }

        /// <summary>Sets source's reference navigation property to target (null clears it).</summary>
        public void SetLink(object source, string sourceProperty, object target)
        {
            var property = CheckLink(source, sourceProperty, target ?? source);
            // Unlike the real client, which only records the link, this also writes target into
            // the property when it can be written.
            if (property.CanWrite)
            {
                property.SetValue(source, target, null);
            }
            _links.Add(new LinkEntry { Source = source, Property = sourceProperty, Target = target, IsReference = true });
        }

        private static Reflection.PropertyInfo CheckLink(object source, string sourceProperty, object target)
        {
            if (source == null || target == null)
            {
                throw new ArgumentNullException(source == null ? "source" : "target");
            }
            var property = EntityModel.Property(source.GetType(), sourceProperty);
            if (property == null)
            {
                throw new InvalidOperationException("The type " + source.GetType().Name + " has no property " + sourceProperty + ".");
            }
            return property;
        }

        public DataServiceResponse SaveChanges()
        {
            return SaveChanges(SaveChangesOptions.None);
        }

        /// <summary>
        /// Sends every pending add, update, delete and link to the service. Entities read through this
        /// context whose values were changed since count as updated. Added entities get the values the
        /// service gave them (Id, CreatedOn, LastSyncedOn ...). Throws DataServiceRequestException when
        /// an operation fails; the service then applied none of them and they stay pending.
        /// </summary>
        public DataServiceResponse SaveChanges(SaveChangesOptions options)
        {
            // options is never read. Values are compared with a snapshot, so a changed entity is
            // sent even without UpdateObject, unlike the real client, which sends only what
            // UpdateObject, AddObject or DeleteObject marked.
            foreach (var entry in _entries.Values.Where(e => e.State == EntityState.Unchanged).ToList())
            {
                if (!JToken.DeepEquals(entry.Snapshot, EntityModel.ToRow(entry.Entity)))
                {
                    entry.State = EntityState.Modified;
                    _pending.Add(entry);
                }
            }

            var changes = new List<Change>();
            var changeOf = new Dictionary<object, Change>(ReferenceComparer.Instance);
            foreach (var entry in _pending.Distinct())
            {
                var change = new Change
                {
                    Kind = entry.State == EntityState.Added ? ChangeKind.Add : entry.State == EntityState.Deleted ? ChangeKind.Delete : ChangeKind.Update,
                    Set = entry.Set,
                    Key = entry.Key,
                    TypeName = entry.Entity.GetType().Name,
                    Row = entry.State == EntityState.Deleted ? null : EntityModel.ToRow(entry.Entity),
                };
                changes.Add(change);
                changeOf[entry.Entity] = change;
            }

            var links = new List<Link>();
            foreach (var link in _links)
            {
                AddLinkChange(links, changes, changeOf, link);
            }
            // A reference property set to an entity also relates the two (e.g. a new row pointing at
            // another new row whose Id the service has yet to give). The service keeps a relation as
            // the row's <Navigation>Id field, whether or not the class has that property.
            foreach (var change in changes.Where(c => c.Kind != ChangeKind.Delete))
            {
                var entity = changeOf.First(p => ReferenceEquals(p.Value, change)).Key;
                foreach (var property in EntityModel.Properties(entity.GetType()).Where(EntityModel.IsReferenceNavigation))
                {
                    var target = property.GetValue(entity, null);
                    if (target != null && (_entries.ContainsKey(target) || EntityModel.IdOf(target) != null))
                    {
                        links.Add(new Link { From = RefOf(entity, changeOf), ForeignKey = property.Name + "Id", To = RefOf(target, changeOf) });
                    }
                }
            }

            var headers = RaiseSendingRequest(new Uri(BaseUri.ToString().TrimEnd('/') + "/$batch"));
            var results = CloudService.Save(BaseUri, headers, changes, links);

            var responses = new List<OperationResponse>();
            Exception firstError = null;
            foreach (var change in changes)
            {
                var result = results[change];
                responses.Add(new OperationResponse(result.StatusCode, result.Error));
                var entity = changeOf.First(p => ReferenceEquals(p.Value, change)).Key;
                if (result.Error != null)
                {
                    firstError = firstError ?? result.Error;
                    continue;
                }
                var entry = _entries[entity];
                if (change.Kind == ChangeKind.Delete)
                {
                    _entries.Remove(entity);
                    continue;
                }
                if (change.Kind == ChangeKind.Add)
                {
                    // The service answers an insert with the stored row, server values included.
                    EntityModel.CopyValues(result.Row, entity);
                }
                else
                {
                    // An update answers no content; only the relations it set are copied back.
                    foreach (var link in links.Where(l => ReferenceEquals(l.From.Change, change)))
                    {
                        EntityModel.CopyValues(new JObject(new JProperty(link.ForeignKey, result.Row[link.ForeignKey])), entity);
                    }
                }
                entry.Key = (string)result.Row[EntityModel.KeyField];
                entry.State = EntityState.Unchanged;
                entry.Snapshot = EntityModel.ToRow(entity);
            }
            if (firstError == null)
            {
                _pending.Clear();
                _links.Clear();
                // The real client leaves plain navigation collections untouched after a save, so
                // this refresh is extra.
                RefreshCollections(changes, changeOf, results);
            }

            // Batched or not, the operations are applied all or none.
            var response = new DataServiceResponse(responses);
            // Without the Batch option the real client sends each operation on its own, and those
            // that succeeded before an error stay applied. Here one failure leaves all of them
            // pending.
            if (firstError != null)
            {
                throw new DataServiceRequestException("An error occurred while processing this request.", firstError, response);
            }
            return response;
        }

        /// <summary>
        /// Brings the navigation collections of tracked entities in line with what was saved: a
        /// deleted entity leaves them, an added one joins its owner's (the tracked entity its
        /// &lt;Owner&gt;Id names), as the service's answer would show them.
        /// </summary>
        private void RefreshCollections(List<Change> changes, Dictionary<object, Change> changeOf, Dictionary<Change, ChangeResult> results)
        {
            var deleted = new HashSet<object>(changes.Where(c => c.Kind == ChangeKind.Delete)
                .Select(c => changeOf.First(p => ReferenceEquals(p.Value, c)).Key), ReferenceComparer.Instance);
            var added = changes.Where(c => c.Kind == ChangeKind.Add)
                .Select(c => new { Entity = changeOf.First(p => ReferenceEquals(p.Value, c)).Key, Row = results[c].Row })
                .ToList();
            foreach (var owner in _entries.Keys.ToList())
            {
                var ownerId = EntityModel.IdOf(owner);
                foreach (var property in EntityModel.Properties(owner.GetType()))
                {
                    var elementType = EntityModel.CollectionElementType(property.PropertyType);
                    var collection = elementType == null ? null : property.GetValue(owner, null) as IList;
                    if (collection == null)
                    {
                        continue;
                    }
                    foreach (var item in collection.Cast<object>().Where(deleted.Contains).ToList())
                    {
                        collection.Remove(item);
                    }
                    if (ownerId == null)
                    {
                        continue;
                    }
                    var foreignKey = owner.GetType().Name + "Id";
                    foreach (var item in added.Where(a => a.Entity.GetType() == elementType
                        && string.Equals((string)a.Row[foreignKey], ownerId, StringComparison.OrdinalIgnoreCase)))
                    {
                        if (!collection.Cast<object>().Any(o => ReferenceEquals(o, item.Entity)))
                        {
                            collection.Add(item.Entity);
                        }
                    }
                }
            }
        }

        internal Uri ResolveUri(string resourceName)
        {
            return new Uri(BaseUri.ToString().TrimEnd('/') + "/" + resourceName);
        }

        /// <summary>Runs a query: fetches what the service answers for its set, then runs its LINQ over that.</summary>
        internal TResult RunQuery<TRoot, TResult>(DataServiceQuery query, Expression expression)
        {
            var built = new List<KeyValuePair<object, JObject>>();
            var rows = Fetch(query.RequestUri, query.ResourceName, typeof(TRoot), query.Expands)
                .Select(token => (TRoot)EntityModel.Materialize(typeof(TRoot), token, built))
                .ToList();
            var source = rows.AsQueryable();
            // Any LINQ operator runs here over the fetched rows in memory, where the real client
            // would throw NotSupportedException for those it cannot turn into a URL.
            var rewritten = new RootReplacer(Expression.Constant(source, typeof(IQueryable<TRoot>))).Visit(expression);

            object result;
            var elementType = typeof(IQueryable).IsAssignableFrom(rewritten.Type)
                ? DataServiceQueryProvider.GetElementType(rewritten.Type)
                : null;
            if (elementType != null && typeof(IEnumerable).IsAssignableFrom(typeof(TResult)))
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                foreach (var item in source.Provider.CreateQuery(rewritten))
                {
                    list.Add(item);
                }
                result = list;
                Track(built, list.Cast<object>());
            }
            else
            {
                result = source.Provider.Execute<TResult>(rewritten);
                Track(built, new[] { result });
            }
            return (TResult)result;
        }

        private List<JToken> Fetch(Uri requestUri, string resource, Type elementType, IList<string> expands)
        {
            var headers = RaiseSendingRequest(requestUri);
            return CloudService.Query(BaseUri, resource, elementType, expands, headers);
        }

        private Dictionary<string, string> RaiseSendingRequest(Uri requestUri)
        {
            // The request is only built, never sent; its headers are merged with those the
            // handlers add.
            var request = WebRequest.Create(requestUri);
            var headers = new WebHeaderCollection();
            var handler = SendingRequest;
            if (handler != null)
            {
                handler(this, new SendingRequestEventArgs(request, headers));
            }
            var all = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var source in new[] { request.Headers, headers })
            {
                foreach (string name in source.AllKeys)
                {
                    all[name] = source[name];
                }
            }
            return all;
        }

        /// <summary>Starts tracking the entities a query answered, with the related rows read with them.</summary>
        private void Track(List<KeyValuePair<object, JObject>> built, IEnumerable<object> results)
        {
            if (MergeOption == MergeOption.NoTracking)
            {
                return;
            }
            var rows = new Dictionary<object, JObject>(ReferenceComparer.Instance);
            foreach (var pair in built)
            {
                rows[pair.Key] = pair.Value;
            }
            var queue = new Queue<object>(results.Where(r => r != null && rows.ContainsKey(r)));
            while (queue.Count > 0)
            {
                var entity = queue.Dequeue();
                JObject row;
                if (_entries.ContainsKey(entity) || !rows.TryGetValue(entity, out row))
                {
                    continue;
                }
                _entries[entity] = new EntityEntry
                {
                    Entity = entity,
                    Set = (string)row[EntityModel.SetField],
                    Key = (string)row[EntityModel.KeyField],
                    State = EntityState.Unchanged,
                    Snapshot = EntityModel.ToRow(entity),
                };
                foreach (var property in EntityModel.Properties(entity.GetType()).Where(p => !EntityModel.IsScalar(p.PropertyType)))
                {
                    var value = property.GetValue(entity, null);
                    if (value is IEnumerable)
                    {
                        foreach (var item in (IEnumerable)value)
                        {
                            queue.Enqueue(item);
                        }
                    }
                    else if (value != null)
                    {
                        queue.Enqueue(value);
                    }
                }
            }
        }

        private EntityEntry Entry(object entity)
        {
            EntityEntry entry;
            if (entity == null || !_entries.TryGetValue(entity, out entry))
            {
                throw new InvalidOperationException("The context is not currently tracking the entity.");
            }
            return entry;
        }

        private EntityRef RefOf(object entity, Dictionary<object, Change> changeOf)
        {
            Change change;
            if (changeOf.TryGetValue(entity, out change) && change.Kind == ChangeKind.Add)
            {
                return new EntityRef { Change = change };
            }
            EntityEntry entry;
            if (_entries.TryGetValue(entity, out entry))
            {
                return new EntityRef { Change = change, Set = entry.Set, Key = entry.Key, Id = EntityModel.IdOf(entity) };
            }
            return new EntityRef { Id = EntityModel.IdOf(entity) };
        }

        private void AddLinkChange(List<Link> links, List<Change> changes, Dictionary<object, Change> changeOf, LinkEntry link)
        {
            var sourceType = link.Source.GetType();
            if (link.IsReference)
            {
                if (!_entries.ContainsKey(link.Source))
                {
                    return;
                }
                EnsureChange(link.Source, changes, changeOf);
                links.Add(new Link { From = RefOf(link.Source, changeOf), ForeignKey = link.Property + "Id", To = link.Target == null ? null : RefOf(link.Target, changeOf) });
                return;
            }
            // A collection link is kept by the related row naming its owner: Target.<SourceType>Id,
            // or Target.<Nav>Id where Target's reference property Nav has the source's type.
            // The service keeps that field whether or not the class has the property.
            var targetType = link.Target.GetType();
            var back = EntityModel.Properties(targetType).FirstOrDefault(p => p.PropertyType == sourceType);
            var foreignKey = EntityModel.Property(targetType, sourceType.Name + "Id") == null && back != null ? back.Name + "Id" : sourceType.Name + "Id";
            if (!_entries.ContainsKey(link.Target))
            {
                return;
            }
            EnsureChange(link.Target, changes, changeOf);
            links.Add(new Link { From = RefOf(link.Target, changeOf), ForeignKey = foreignKey, To = RefOf(link.Source, changeOf) });
        }

        /// <summary>A link changes the row that holds the foreign key: it goes out as an update if nothing else changed it.</summary>
        private void EnsureChange(object entity, List<Change> changes, Dictionary<object, Change> changeOf)
        {
            if (changeOf.ContainsKey(entity))
            {
                return;
            }
            var entry = _entries[entity];
            if (entry.State == EntityState.Deleted)
            {
                return;
            }
            entry.State = EntityState.Modified;
            _pending.Add(entry);
            var change = new Change { Kind = ChangeKind.Update, Set = entry.Set, Key = entry.Key, TypeName = entity.GetType().Name, Row = EntityModel.ToRow(entity) };
            changes.Add(change);
            changeOf[entity] = change;
        }

        private enum EntityState
        {
            Unchanged,
            Added,
            Modified,
            Deleted
        }

        private sealed class EntityEntry
        {
            public object Entity;
            public string Set;
            public string Key;
            public EntityState State;
            public JObject Snapshot;
        }

        private sealed class LinkEntry
        {
            public object Source;
            public string Property;
            public object Target;
            public bool IsReference;
        }

        private sealed class RootReplacer : ExpressionVisitor
        {
            private readonly Expression _replacement;

            public RootReplacer(Expression replacement)
            {
                _replacement = replacement;
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                return node.Value is DataServiceQuery ? _replacement : node;
            }
        }
    }

    internal sealed class ReferenceComparer : IEqualityComparer<object>
    {
        public static readonly ReferenceComparer Instance = new ReferenceComparer();

        public new bool Equals(object x, object y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(object obj)
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }
}
