/*
 * A service registry built on Locator. Its Register creates a pooling ServiceLocatorContext,
 * attaches the server selector and stores the context under the service interface type.
 */
using System;
using Drarorel.Net;
using Drarorel.Runtime.Models;

namespace Drarorel.Runtime.Services
{
    public class ServiceLocator : Locator, IServiceLocator
    {
        public ServiceLocatorContext<T> Register<T>(string name, Int16 code, ServiceMethodFlags flags, Func<IService, IServer> serverSelector) where T : class, IService {
            return Register(new ServiceLocatorContext<T>(name).Selector(serverSelector)) as ServiceLocatorContext<T>;
        }
    }
}
