/*
 * Adds a shortcut for registering a service interface T under a name, with TInstance as the
 * concrete class that is created for it.
 */
using Drarorel.Context;
using Drarorel.Runtime.Models;
using Drarorel.Runtime;
using Drarorel.Runtime.Metadata;

namespace Drarorel.Runtime.Services {
#region SERVICELOCATORCLIENT
public class ServiceLocatorClient : ServiceLocator {
	public ServiceLocatorClient() {}

	public LocatorContext<T> Register<T,TInstance>(string name) where T : class, IService where TInstance : class, T, new() {
		return this.Register<T, TInstance>(new ServiceLocatorContext<T>(name).InstanceOf<TInstance>());
	}
}
#endregion
}
