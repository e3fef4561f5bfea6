/*
 * Empty base that gives subclasses the IContainer type ContainerProvider requires.
 */
namespace Drarorel.Runtime.Model
{
	public abstract class Container : IContainer
	{
		protected Container()
		{
		}
	}
}
