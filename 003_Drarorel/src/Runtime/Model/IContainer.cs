namespace Drarorel.Runtime.Model
{
    /// <summary>
    /// The container contract under this namespace's name, so the locators written against it can
    /// be kept by ContainerProvider.
    /// </summary>
    public interface IContainer : Drarorel.Runtime.Models.IContainer
    {
    }
}
