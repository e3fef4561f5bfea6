/*
 * Static facade over one ILocator for resolving, releasing and removing instances from anywhere.
 * It uses the instance locator registered in ContainerProvider, or a new private one if none is,
 * and picks the locator up again each time Reset is called.
 */
namespace Drarorel.Runtime
{
    using System;

    using Drarorel.Collections;
    using Drarorel.Runtime.Instances;
    using Drarorel.Runtime.Models;

    #region InstanceProvider<T>
    public static class InstanceProvider
    {
        private static ILocator locator;

        static InstanceProvider()
        { Reset(); }

        internal static void Reset()
        { locator = ContainerProvider.Get<IInstanceLocator>(false) as ILocator ?? new Instances.InstanceLocator(); }

        internal static Collection<UnknownItem> GetState()
        {
            var instance = locator as Instances.InstanceLocator;
            // Works only when the locator is the concrete InstanceLocator; the as-cast gives null
            // otherwise.
            return instance.GetState();
        }

        internal static void Clear()
        { }

        public static object Get(Type type)
        { return locator.Get(type); }

        public static T Get<T>()
            where T : class
        { return locator.Get<T>(); }

        public static T TryGet<T>()
            where T : class
        { return locator.TryGet<T>(); }

        public static T Get<TInterface, T>()
            where TInterface : class
            where T : class, TInterface
        { return locator.Get<TInterface>() as T; }

        public static T Get<T>(Type t)
            where T : class
        { return locator.Get(t) as T; }

        public static T TryGet<T>(Type t)
            where T : class
        { return locator.TryGet(t) as T; }

        public static void Release<T>(T instance)
            where T : class
        { locator.Release<T>(instance); }

        public static void Remove<T>(T instance)
            where T : class
        { locator.Remove<T>(instance); }
    }
    #endregion
}
