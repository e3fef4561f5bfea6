/*
 * Provider locator: a type is registered with a ProviderLocatorContext or a creator returning
 * IProvider, can be checked with HasInstance and unregistered, Components lists the registered
 * contexts, and Destroy is available for the whole locator.
 */
using Drarorel.Collections;
using Drarorel.Runtime.Models;
using Drarorel.Providers;
using System;

namespace Drarorel.Runtime.Providers {

    interface IProviderInstanceLocator : ILocator, IContainer {
        bool                                            HasInstance(Type type);
        Collection<T>                                   GetInstancesOf<T>();
        ReadOnlyCollection<ProviderLocatorContext>      Components { get; }

        ProviderLocatorContext Register(Type type, ProviderLocatorContext context);
        ProviderLocatorContext Register(Type type, Func<IProvider> creator);
        void                   Unregister(Type type);
        void                   Destroy();
    }
}
