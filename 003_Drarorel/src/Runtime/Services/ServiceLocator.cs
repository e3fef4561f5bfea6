namespace Drarorel.Runtime.Services
{
    using Drarorel.Runtime.Model;
    using System;

    /// <summary>
    /// Service registry; Register stores only the name and code, and the flags and server selector
    /// arguments are not applied.
    /// </summary>
    public class ServiceLocator : Locator, IContainer, ILocator, IServiceLocator
    {
        public ServiceLocator()
        {
        }

        public void Register<T>(string name, short code, ServiceMethodFlags flags, Func<IService, IServer> serverSelector) where T : class, IService
        {
            this.Register<T>(new ServiceLocatorContext<T>(name, code));
        }
    }
}
