/*
 * Fluent registration record for one service interface. It holds a name, a numeric code, method
 * flags, a cache interval, a server selector, an optional locator and a game id. Each setter
 * returns the same context so calls chain, as in new ServiceLocatorContext<T>(name,
 * code).Selector(s).AsSecured(). The base context runs in pooling mode and builds the instances,
 * and every instance created here gets this context's server selector attached before it is
 * returned.
 */
namespace Drarorel.Runtime.Services
{
    using Drarorel.Collections;
    using Drarorel.Net;
    using Drarorel.Net.Handlers;
    using Drarorel.Runtime.Model;
    using System;

    public class ServiceLocatorContext<T> : LocatorContext<T>, IServiceContext where T : class, IService
    {
        private readonly string name;
        private readonly short code;
        private bool proxyMode;
        private ServiceMethodFlags flags;
        private TimeSpan cacheInterval;
        private Func<IService, IServer> serverSelector;
        private Locator locator;
        private string gameID;
        private readonly SyncTable<string, Type> genericArguments;

        /// <summary>
        /// Code defaults to zero when only a name is given.
        /// </summary>
        public ServiceLocatorContext(string name) : this(name, 0) {
        }

        public ServiceLocatorContext(string name, short code) : base(LocatorMode.Pooling, null, null) {
            this.genericArguments = new SyncTable<string, Type>();
            this.name = name;
            this.code = code;
        }

        public string Name {
            get { return name; }
        }

        public short Code {
            get { return code; }
        }

        public bool ProxyMode {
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
            get { return base.instanceOf; }
        }

        public Locator Locator {
            get { return locator; }
        }

        public string GameID {
            get { return gameID; }
        }

        public Type Interface {
            get { return typeof(T); }
        }

        public ServiceLocatorContext<T> InstanceOf<TInstance>(Func<TInstance> creator) where TInstance : class, T {
            // A null creator throws before the instance type is set on the base context.
            if (creator == null) {
                throw new ArgumentNullException("creator");
            }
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

        /// <summary>
        /// Because this overrides the base factory, callers that reach the context through
        /// LocatorContext&lt;T&gt; also get the server selector.
        /// </summary>
        public override T CreateInstance() {
            var local = base.CreateInstance();
            local.ServerSelector = serverSelector;
            return local;
        }

        /// <summary>
        /// Returns null when the created instance is not a TInstance, since the cast uses as.
        /// </summary>
        public TInstance GetInstance<TInstance>(IServiceHandler handler) where TInstance : class, IService {
            var local = base.CreateInstance();
            local.ServerSelector = serverSelector;
            local.Handler = handler;
            return (local as TInstance);
        }

        public T GetInstance() {
            var local = base.CreateInstance();
            local.ServerSelector = serverSelector;
            return local;
        }

        public ServiceLocatorContext<T> SetGameID(string gameID) {
            this.gameID = gameID;
            return this;
        }

        /// <summary>
        /// Flags accumulate with bitwise OR, and this class offers no way to clear a flag once it
        /// is set.
        /// </summary>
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

        public ServiceLocatorContext<T> AsCached(TimeSpan interval) {
            // Zero or negative intervals throw. For example, TimeSpan.FromSeconds(30) sets the
            // Cached flag and stores 30 seconds as CacheInterval.
            if (interval <= TimeSpan.Zero) {
                throw new ArgumentOutOfRangeException("interval");
            }
            flags |= ServiceMethodFlags.Cached;
            this.cacheInterval = interval;
            return this;
        }

        public ServiceLocatorContext<T> AsProxy() {
            // When no concrete instance type was chosen, the interface type itself becomes the
            // instance type, and proxy mode also turns on the Async and Session flags.
            if (base.instanceOf == null) {
                base.instanceOf = this.Interface;
            }
            proxyMode = true;
            AsAsync();
            AsSession();
            return this;
        }
    }
}
