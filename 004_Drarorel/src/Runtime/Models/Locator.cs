/*
 * Maps types to Component entries in a SyncTable. Get and TryGet resolve a request by its exact
 * key, and GetInstancesOf resolves by assignability. The convenience Register overloads build a
 * LocatorContext and call its InstanceOf, so a pooling context gets its pool, and then store it
 * under one or two type keys. Release and Remove look the component up by the instance's runtime
 * type, so that concrete type must be one of the keys. The two-type overloads ensure this by also
 * registering the implementation type.
 */
using Drarorel.Diagnostics;
using Drarorel.Collections;
using System;
using System.Collections.Generic;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Utilities;
using System.Collections.Concurrent;

namespace Drarorel.Runtime.Models
{
    public class Locator : Container, ILocator
    {
        protected readonly SyncTable<Type, Component> components;

        public Locator() {
            components = new SyncTable<Type, Component>();
        }


        public Locator(Locator locator) {
            components = new SyncTable<Type, Component>(locator.components);
        }


        /// <summary>
        /// Builds a diagnostic snapshot with one entry per key. Each entry is named by the type's
        /// short Name and holds that component's GetState table. Sorting ordinally by name keeps
        /// the output order independent of table order. A context registered under two keys appears
        /// twice.
        /// </summary>
        internal Collection<UnknownItem> GetState() {
            var items = new Collection<UnknownItem>(this.components.Keys.Count);

            foreach(var key in components.Keys) {
                items.Add(new UnknownItem(key.Name, 
                      components.GetValue(key).GetState()
                    ));
            }


            items.Sort((a, b) => String.CompareOrdinal(a.Name, b.Name));


            return items;
        }


        /// <summary>
        /// Stores one context under both the interface and the implementation type.
        /// Get&lt;TInterface&gt;() then resolves it, and Release of a TInstance finds it by runtime
        /// type.
        /// </summary>
        protected LocatorContext<TInterface> Register<TInterface, TInstance>(LocatorContext<TInterface> context) where TInterface : class where TInstance : class, TInterface {
            components.Add(typeof(TInterface), context);
            components.Add(typeof(TInstance), context);

            return context;
        }


        internal LocatorContext<T> Register<T>(LocatorContext<T> context) where T : class {
            components.Add(typeof(T), context);

            return context;
        }


        public LocatorContext<T> Register<T>(Type type, LocatorContext<T> context) where T : class {
            components.Add(type, context);

            return context;
        }


        /// <summary>
        /// The context is expected to derive from Component; otherwise the as-cast hands null to
        /// the table.
        /// </summary>
        public void Register(Type type, IServiceContext context) {
            components.Add(type, context as Component);
        }


        /// <summary>
        /// Pooled registration for IPoolable types. New instances come from TInstance's
        /// parameterless constructor, and returned ones are cleared with Reset before reuse.
        /// </summary>
        public LocatorContext<TInterface> Register<TInterface, TInstance>()
            where TInterface : class, IPoolable
            where TInstance : class, TInterface, new() {
            return Register<TInterface, TInstance>(
                new LocatorContext<TInterface>(LocatorMode.Pooling,
                    () => new TInstance(),
                    v => v.Reset()).InstanceOf<TInstance>());
        }


        /// <summary>
        /// The creator and resetter may be null. With a null creator the context builds TInstance
        /// by reflection through InstanceUtil.
        /// </summary>
        public LocatorContext<T> Register<T, TInstance>(LocatorMode mode, Func<T> creator = null, Action<T> resetter = null)
            where T : class
            where TInstance : class, T {
            return Register<T, TInstance>(
                new LocatorContext<T>(mode, creator, resetter).InstanceOf<TInstance>());
        }


        public LocatorContext<T> Register<T>()
            where T : class, IPoolable, new() {
            return Register<T>(
                new LocatorContext<T>(LocatorMode.Pooling,
                    () => new T(),
                    v => v.Reset()).InstanceOf<T>());
        }


        public LocatorContext<T> Register<T>(LocatorMode mode, Func<T> creator, Action<T> resetter = null) where T : class {
            return Register<T>(new LocatorContext<T>(mode, creator, resetter).InstanceOf<T>());
        }


        /// <summary>
        /// Each matching entry is asked for an instance, which builds one in Default mode and takes
        /// or builds one in Pooling mode. A context stored under both an interface key and an
        /// implementation key matches once per key, so it is asked twice.
        /// </summary>
        public Collection<T> GetInstancesOf<T>() {
            var type = typeof(T);
            var items = new Collection<T>();

            // T itself, its subclasses and the types implementing it match.
            foreach(var c in components)
                if(type.IsAssignableFrom(c.Key))
                    items.Add((T)c.Value.GetInstance());

            return items;
        }


        public Boolean Contains(Type type) {
            return components.ContainsKey(type);
        }


        /// <summary>
        /// Unregistered types report false. For a LocatorContext, only a singleton that has not
        /// been created yet also reports false.
        /// </summary>
        public Boolean HasInstance(Type type) {
            Component component;

            return components.TryGetValue(type, out component)
                 && component.HasInstance();
        }


        /// <summary>
        /// Unregistered types throw here, whereas TryGet returns null and TryGet&lt;T&gt; returns
        /// default(T).
        /// </summary>
        public Object Get(Type type) {
            Component component;

            if(!components.TryGetValue(type, out component))
                throw new ArgumentException("Unregistered type of '" + type.FullName + "'");

            return component.GetInstance();
        }

        public Object TryGet(Type type) {
            Component component;

            if(components.TryGetValue(type, out component))
                return component.GetInstance();

            return null;
        }


        public T Get<T>() {
            return (T)Get(typeof(T));
        }


        public T TryGet<T>() {
            Component component;

            if(components.TryGetValue(typeof(T), out component))
                return (T)component.GetInstance();

            return default(T);
        }


        /// <summary>
        /// The lookup uses instance.GetType(), so a null instance throws NullReferenceException. An
        /// instance whose concrete type was never registered throws even if its interface was.
        /// </summary>
        public void Release<T>(T instance) {
            Component component;

            if(!components.TryGetValue(instance.GetType(), out component))
                throw new ApplicationException("Unregistered type '" + instance.GetType().FullName + "' cannot release!");

            component.Release(instance);
        }


        /// <summary>
        /// Uses the same lookup rules as Release, but the component then drops the instance instead
        /// of taking it back for reuse.
        /// </summary>
        public void Remove<T>(T instance) {
            Component component;

            if(!components.TryGetValue(instance.GetType(), out component))
                throw new ApplicationException("Unregistered type '" + instance.GetType().FullName + "' cannot remove!");

            component.Remove(instance);
        }


        /// <summary>
        /// Removes only this key. A context registered under a second type still resolves through
        /// that other key.
        /// </summary>
        public void Unregister(Type type) {
            components.Remove(type);
        }
    }
}
