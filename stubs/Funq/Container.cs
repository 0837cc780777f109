// Stand-in for the Funq IoC container (not served by any registry here): only the members the app calls.
// A registration is keyed by the service type and the factory's signature; ReuseScope.Hierarchy builds
// once and then hands out that instance, ReuseScope.None builds anew on every resolve.
using System;
using System.Collections.Generic;

namespace Funq
{
    public enum ReuseScope
    {
        Hierarchy,
        None
    }

    public interface IReusedOwned
    {
        void ReusedWithin(ReuseScope scope);
    }

    public sealed class ResolutionException : Exception
    {
        public ResolutionException(Type serviceType)
            : base("Required dependency of type " + serviceType.FullName + " could not be resolved.")
        {
        }
    }

    public class ServiceEntry : IReusedOwned
    {
        internal ServiceEntry(Delegate factory, ReuseScope reuse)
        {
            Factory = factory;
            Reuse = reuse;
        }

        internal Delegate Factory { get; }
        internal ReuseScope Reuse { get; private set; }
        internal bool HasInstance { get; private set; }
        internal object Instance { get; private set; }

        public void ReusedWithin(ReuseScope scope)
        {
            Reuse = scope;
            HasInstance = false;
            Instance = null;
        }

        /// <summary>
        /// This stub has no child containers, so Hierarchy only caches one instance per
        /// registration for this container's lifetime, whereas in Funq such an instance is also
        /// shared with child containers.
        /// </summary>
        internal object GetOrCreate(Func<object> create)
        {
            if (Reuse == ReuseScope.None)
                return create();
            if (!HasInstance)
            {
                Instance = create();
                HasInstance = true;
            }
            return Instance;
        }

        internal void SetInstance(object instance)
        {
            Instance = instance;
            HasInstance = true;
            Reuse = ReuseScope.Hierarchy;
        }
    }

    public class Container
    {
        private readonly Dictionary<Tuple<Type, Type>, ServiceEntry> _services = new Dictionary<Tuple<Type, Type>, ServiceEntry>();
        private readonly object _lock = new object();

        public ReuseScope DefaultReuse { get; set; } = ReuseScope.Hierarchy;

        public void Register<TService>(TService instance)
        {
            var entry = new ServiceEntry(null, ReuseScope.Hierarchy);
            entry.SetInstance(instance);
            Add(typeof(TService), typeof(Func<Container, TService>), entry);
        }

        public IReusedOwned Register<TService>(Func<Container, TService> factory)
        {
            return Add(typeof(TService), typeof(Func<Container, TService>), new ServiceEntry(factory, DefaultReuse));
        }

        public IReusedOwned Register<TService, TArg>(Func<Container, TArg, TService> factory)
        {
            return Add(typeof(TService), typeof(Func<Container, TArg, TService>), new ServiceEntry(factory, DefaultReuse));
        }

        public TService Resolve<TService>()
        {
            var entry = Find(typeof(TService), typeof(Func<Container, TService>));
            lock (_lock)
                return (TService)entry.GetOrCreate(() => ((Func<Container, TService>)entry.Factory)(this));
        }

        public TService Resolve<TService, TArg>(TArg arg)
        {
            var entry = Find(typeof(TService), typeof(Func<Container, TArg, TService>));
            lock (_lock)
                return (TService)entry.GetOrCreate(() => ((Func<Container, TArg, TService>)entry.Factory)(this, arg));
        }

        private ServiceEntry Add(Type service, Type factoryType, ServiceEntry entry)
        {
            lock (_lock)
                _services[Tuple.Create(service, factoryType)] = entry;
            return entry;
        }

        private ServiceEntry Find(Type service, Type factoryType)
        {
            lock (_lock)
            {
                if (_services.TryGetValue(Tuple.Create(service, factoryType), out var entry))
                    return entry;
            }
            throw new ResolutionException(service);
        }
    }
}
