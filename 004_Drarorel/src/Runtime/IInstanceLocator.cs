namespace Drarorel.Runtime
{
    /// <summary>
    /// The container that creates and pools plain instances, registered under this type in
    /// ContainerProvider.
    /// </summary>
    public interface IInstanceLocator : Models.IContainer
    {
    }
}
