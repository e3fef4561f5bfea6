/*
 * Container that resolves instances, gets them by generic type or by Type, and releases or removes
 * them.
 */
using Drarorel.Diagnostics;
using Drarorel.Serialization;
using System;

namespace Drarorel.Runtime.Model
{
    public interface ILocator : IContainer
    {
        T Resolve<T>();
        T TryResolve<T>();

        T Get<T>();
        object Get(Type type);

        void Release<T>(T instance);
        void Remove<T>(T instance);
    }
}
