/*
 * The registration record for a service. It is a pooling LocatorContext that also carries a name,
 * method flags, a cache interval, a server selector and an optional locator, each set through a
 * chainable method that returns the same object. The base gets no creator, so instances are built
 * by reflection from instanceOf. Every path that hands out an instance stamps the current server
 * selector on it, so a reused pooled object gets it too.
 */
using System;
using Drarorel.Net;
using Drarorel.Runtime.Models;

namespace Drarorel.Runtime.Services
{
    public class ServiceLocatorContext<T> : LocatorContext<T>, IServiceContext where T : class, IService
    {
        private readonly String name;
        private Boolean proxyMode;
        private ServiceMethodFlags flags;
        private TimeSpan cacheInterval;
        private Func<IService, IServer> serverSelector;
        private Locator locator;

        public ServiceLocatorContext(string name)
            : base(LocatorMode.Pooling, null, null) {
            this.name = name;
        }

        public String Name {
            get { return name; }
        }

        public Boolean ProxyMode {
            get { return proxyMode; }
        }

        public ServiceMethodFlags Flags {
            get { return flags; }
        }

        public TimeSpan CacheInterval {
            get { return cacheInterval; }
        }

        public Func<IService, IServer> ServerSelector {
            get { return serverSelector; }
        }

        public Type Instance {
            get { return instanceOf; }
        }

        public Locator Locator {
            get { return locator; }
        }
        
        public Type Interface {
            get { return typeof(T); }
        }

        /// <summary>
        /// Requires a creator and records TInstance as the implementation type; in Pooling mode
        /// base.InstanceOf also creates a fresh pool. It returns this object, so the as-cast hands
        /// it back.
        /// </summary>
        public ServiceLocatorContext<T> InstanceOf<TInstance>(Func<TInstance> creator) where TInstance : class, T {
            if(creator == null)
                throw new ArgumentNullException(nameof(creator));


            return base.InstanceOf<TInstance>() as ServiceLocatorContext<T>;
        }

        public ServiceLocatorContext<T> Selector(Func<IService, IServer> serverSelector) {
            this.serverSelector = serverSelector;

            return this;
        }

        public ServiceLocatorContext<T> UseLocator(Locator locator) {
            this.locator = locator;

            return this;
        }

        public override T CreateInstance() {
            var s = base.CreateInstance();

            s.ServerSelector = serverSelector;

            return s;
        }


        /// <summary>
        /// Calls base.CreateInstance directly, so the selector is set here as well. The result is
        /// null if the instance is not a TInstance.
        /// </summary>
        public TInstance GetInstance<TInstance>(IServiceHandler handler) where TInstance : class, IService {
            var s = base.CreateInstance();

            s.ServerSelector = serverSelector;
            s.Handler = handler;

            return s as TInstance;
        }


        /// <summary>
        /// Hides the inherited GetInstance. A call through a Component reference reaches
        /// CreateInstance, which is overridden above, so either route sets the selector.
        /// </summary>
        public T GetInstance() {
            var s = base.CreateInstance();

            s.ServerSelector = serverSelector;

            return s;
        }


        public ServiceLocatorContext<T> AsSecured() {
            flags |= ServiceMethodFlags.Secured;

            return this;
        }


        public ServiceLocatorContext<T> AsSession() {
            flags |= ServiceMethodFlags.Session;

            return this;
        }


        public ServiceLocatorContext<T> AsAsync() {
            flags |= ServiceMethodFlags.Async;

            return this;
        }


        public ServiceLocatorContext<T> AsEncrypted() {
            flags |= ServiceMethodFlags.Cryped;

            return this;
        }


        /// <summary>
        /// A zero or negative interval is rejected before any flag is set, so a failed call leaves
        /// the context unchanged.
        /// </summary>
        public ServiceLocatorContext<T> AsCached(TimeSpan interval) {
            if(interval <= TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(interval));

            flags |= ServiceMethodFlags.Cached;
            cacheInterval = interval;

            return this;
        }


        /// <summary>
        /// When no implementation type is set, the proxy uses the interface itself as instanceOf.
        /// The call also adds the Async and Session flags.
        /// </summary>
        public ServiceLocatorContext<T> AsProxy() {
            if(instanceOf == null)
                instanceOf = Interface;

            proxyMode = true;

            return AsAsync().
                   AsSession();
        }
    }
}
