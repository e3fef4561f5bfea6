namespace Drarorel.Runtime.Models
{
    /// <summary>
    /// Anything ContainerProvider keeps: the instance, service, event and provider locators.
    /// </summary>
    public interface IContainer
    {
    }
}
