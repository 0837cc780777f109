// Stand-in for System.Data.Services.Client (the OData client): DataServiceQuery<T>, a real
// IQueryable over one entity set or service operation. Where/OrderBy/... stay DataServiceQuery<T>
// (the code casts them back); the query at the root of the expression tree stands for the set, and
// running it fetches the rows the service answers for the set and runs
// the code's own LINQ expression over them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace System.Data.Services.Client
{
    /// <summary>Non-generic base of every query: what the context needs to run one.</summary>
    public abstract class DataServiceQuery : IQueryable
    {
        internal DataServiceQuery(DataServiceContext context, string resourceName, IList<string> expands)
        {
            Context = context;
            ResourceName = resourceName;
            Expands = expands ?? new List<string>();
        }

        internal DataServiceContext Context { get; private set; }

        /// <summary>Entity-set or service-operation name the query starts from.</summary>
        internal string ResourceName { get; private set; }

        internal IList<string> Expands { get; private set; }

        public abstract Expression Expression { get; }

        public abstract Type ElementType { get; }

        public abstract IQueryProvider Provider { get; }

        /// <summary>The address the query stands for (the set or operation under the context's base).</summary>
        internal Uri RequestUri
        {
            get
            {
                var uri = Context.ResolveUri(ResourceName);
                if (Expands.Count == 0)
                {
                    return uri;
                }
                return new Uri(uri + "?$expand=" + string.Join(",", Expands));
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ExecuteUntyped().GetEnumerator();
        }

        internal abstract IEnumerable ExecuteUntyped();
    }

    public class DataServiceQuery<TElement> : DataServiceQuery, IOrderedQueryable<TElement>
    {
        private readonly Expression _expression;
        private readonly DataServiceQueryProvider _provider;

        internal DataServiceQuery(DataServiceContext context, string resourceName, IList<string> expands, Expression expression)
            : base(context, resourceName, expands)
        {
            _provider = new DataServiceQueryProvider(this);
            // A new query stands for itself at the root of its expression tree.
            _expression = expression ?? Expression.Constant(this);
        }

        public override Expression Expression
        {
            get { return _expression; }
        }

        public override Type ElementType
        {
            get { return typeof(TElement); }
        }

        public override IQueryProvider Provider
        {
            get { return _provider; }
        }

        /// <summary>Asks for the related rows of a navigation path ("A/B", or "A,B") with each result.</summary>
        public DataServiceQuery<TElement> Expand(string path)
        {
            var expands = new List<string>(Expands);
            foreach (var part in path.Split(','))
            {
                if (part.Trim().Length > 0)
                {
                    expands.Add(part.Trim());
                }
            }
            return new DataServiceQuery<TElement>(Context, ResourceName, expands, _expression);
        }

        /// <summary>Sends the query and returns its results.</summary>
        public IEnumerable<TElement> Execute()
        {
            return _provider.Execute<IEnumerable<TElement>>(_expression);
        }

        public IEnumerator<TElement> GetEnumerator()
        {
            return Execute().GetEnumerator();
        }

        internal override IEnumerable ExecuteUntyped()
        {
            return Execute();
        }
    }

    /// <summary>Keeps composed queries as DataServiceQuery and runs them through the context.</summary>
    internal sealed class DataServiceQueryProvider : IQueryProvider
    {
        private readonly DataServiceQuery _source;

        public DataServiceQueryProvider(DataServiceQuery source)
        {
            _source = source;
        }

        public IQueryable CreateQuery(Expression expression)
        {
            var elementType = GetElementType(expression.Type);
            return (IQueryable)GetType().GetMethods()
                .First(m => m.Name == "CreateQuery" && m.IsGenericMethodDefinition)
                .MakeGenericMethod(elementType)
                .Invoke(this, new object[] { expression });
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new DataServiceQuery<TElement>(_source.Context, _source.ResourceName, _source.Expands, expression);
        }

        public object Execute(Expression expression)
        {
            return GetType().GetMethods()
                .First(m => m.Name == "Execute" && m.IsGenericMethodDefinition)
                .MakeGenericMethod(expression.Type)
                .Invoke(this, new object[] { expression });
        }

        public TResult Execute<TResult>(Expression expression)
        {
            var method = typeof(DataServiceContext).GetMethod("RunQuery", Reflection.BindingFlags.Instance | Reflection.BindingFlags.NonPublic)
                .MakeGenericMethod(RootElementType(expression), typeof(TResult));
            try
            {
                return (TResult)method.Invoke(_source.Context, new object[] { _source, expression });
            }
            catch (Reflection.TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        private Type RootElementType(Expression expression)
        {
            var finder = new RootFinder();
            finder.Visit(expression);
            return finder.Root != null ? GetElementType(finder.Root.Type) : _source.ElementType;
        }

        internal static Type GetElementType(Type sequenceType)
        {
            if (sequenceType.IsGenericType && sequenceType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                return sequenceType.GetGenericArguments()[0];
            }
            var enumerable = sequenceType.GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable != null ? enumerable.GetGenericArguments()[0] : sequenceType;
        }

        private sealed class RootFinder : ExpressionVisitor
        {
            public ConstantExpression Root { get; private set; }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                if (node.Value is DataServiceQuery)
                {
                    Root = node;
                }
                return node;
            }
        }
    }
}
