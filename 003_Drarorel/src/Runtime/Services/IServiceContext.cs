/*
 * Metadata for one service method: code, name, flags, cache interval, proxy mode, game ID,
 * interface and implementing type, server selector and Locator. GetInstance returns a T service
 * class for an IServiceHandler.
 */
using Drarorel.Net;
using Drarorel.Runtime.Model;
using System;

namespace Drarorel.Runtime.Services
{
    public interface IServiceContext
    {
        TimeSpan CacheInterval { get; }
        Int16 Code { get; }
        bool ProxyMode { get; }
        ServiceMethodFlags Flags { get; }
        string GameID { get; }
        Type Instance { get; }
        Locator Locator { get; }
        string Name { get; }
        Func<IService, IServer> ServerSelector { get; }

        Type Interface { get; }

        T GetInstance<T>(IServiceHandler handler) where T : class, IService;
    }
}
