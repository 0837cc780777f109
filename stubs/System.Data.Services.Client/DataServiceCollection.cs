// Stand-in for System.Data.Services.Client (the OData client): DataServiceCollection<T>, an
// observable collection that loads query results. The in-process service answers every query in
// one page, so Continuation stays null once a query has been loaded.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Data.Services.Client
{
    public class DataServiceCollection<T> : ObservableCollection<T>
    {
        public DataServiceCollection()
        {
        }

        public DataServiceCollection(DataServiceContext context)
        {
            Context = context;
        }

        internal DataServiceContext Context { get; private set; }

        /// <summary>The link to the next page of the last loaded query, or null when there is none.</summary>
        public DataServiceQueryContinuation<T> Continuation { get; set; }

        /// <summary>Runs the query (when it is one) and adds its results.</summary>
        public void Load(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            var query = items as DataServiceQuery;
            if (query != null && Context == null)
            {
                Context = query.Context;
            }
            foreach (var item in items)
            {
                Add(item);
            }
            Continuation = null;
        }
    }
}
