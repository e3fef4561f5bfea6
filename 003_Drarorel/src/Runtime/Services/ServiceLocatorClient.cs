/*
 * Registers service interface T with implementation TInstance under a name and numeric code,
 * through a locator context.
 */
namespace Drarorel.Runtime.Services
{
	public class ServiceLocatorClient : ServiceLocator
	{
		public ServiceLocatorClient()
			: base()
		{
		}

		public LocatorContext<T> Register<T, TInstance>(string name, short code)
			where T : class, IService
			where TInstance : class, T, new()
		{
			var service = new ServiceLocatorContext<T>(name,code).InstanceOf<TInstance>();
			return Register<T,TInstance>(service);
		}
	}
}
