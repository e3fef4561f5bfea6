/*
 * A plain Locator that also carries IInstanceLocator so ContainerProvider can hold it.
 */
namespace Drarorel.Runtime
{
	using Drarorel.Runtime.Model;

	public class InstanceLocator : Locator, IInstanceLocator
	{
		public InstanceLocator()
		{
		}
	}
}
