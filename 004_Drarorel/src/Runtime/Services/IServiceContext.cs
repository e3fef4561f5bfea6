/*
 * Per-service settings: cache interval, proxy mode, ServiceMethodFlags, the Instance and Interface
 * types, a Locator and a ServerSelector; GetInstance returns the typed IService for a handler.
 */
using Drarorel.Net;
using Drarorel.Runtime.Models;
using Drarorel.Utilities;
using Drarorel.Runtime.Services;
using System;

namespace Drarorel.Runtime.Services {

    public interface IServiceContext {
        TimeSpan                    CacheInterval { get; }
        bool                        ProxyMode { get; }
        ServiceMethodFlags          Flags { get; }
        Type                        Instance { get; }
        Locator                     Locator { get; }
        string                      Name { get; }
        Func<IService, IServer>     ServerSelector { get; }
        Type                        Interface { get; }

        T GetInstance<T>(IServiceHandler handler) where T : class, IService;
    }
}
