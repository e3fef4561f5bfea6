using System;

namespace Drarorel.Runtime
{
    /// <summary>
    /// The container that resolves service instances, registered under this type in
    /// ContainerProvider.
    /// </summary>
    public interface IServiceLocator : Models.IContainer
    {
        T Get<T>();
        object Get(Type type);
        T TryResolve<T>();
        void Release<T>(T instance);
    }
}
