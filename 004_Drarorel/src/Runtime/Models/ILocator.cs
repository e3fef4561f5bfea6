/*
 * Resolves instances by generic or runtime type, with TryGet beside each Get, and takes instances
 * back through Release or Remove.
 */
using Drarorel.Runtime.Instances;
using System;

namespace Drarorel.Runtime.Models {

    public interface ILocator : IContainer {
        T   Get<T>();
        T   TryGet<T>();

        Object  Get(Type type);
        Object  TryGet(Type type);

        void    Release<T>(T instance);
        void    Remove<T>(T instance);
    }
}
