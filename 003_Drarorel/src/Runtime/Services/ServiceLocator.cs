namespace Drarorel.Runtime.Services
{
    using Drarorel.Runtime.Model;
    using System;

    /// <summary>
    /// Service registry; Register stores the name, code and server selector. The flags argument is
    /// not applied, since the context takes flags only through its As methods.
    /// </summary>
    public class ServiceLocator : Locator, IContainer, ILocator, IServiceLocator
    {
        public ServiceLocator()
        {
        }

        public void Register<T>(string name, short code, ServiceMethodFlags flags, Func<IService, IServer> serverSelector) where T : class, IService
        {
            this.Register<T>(new ServiceLocatorContext<T>(name, code).Selector(serverSelector));
        }
    }
}
