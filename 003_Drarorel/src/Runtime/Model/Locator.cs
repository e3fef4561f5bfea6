/*
 * Type-keyed registry of Component entries, usually LocatorContext objects, that resolves,
 * releases and removes instances. Get and Resolve look up the requested type and throw
 * ArgumentException when it is missing, while TryResolve returns default(T). Release and Remove
 * look up the object's runtime type, not the type it was requested as, so they find a registration
 * only when the concrete type itself is registered.
 */
namespace Drarorel.Runtime.Model
{
	using System;
	using Drarorel.Collections;
	using Drarorel.Runtime.Services;

	public class Locator : Container, ILocator
	{
		protected readonly SyncTable<Type, Component> components;

		public Locator()
		{
			this.components = new SyncTable<Type, Component>();
		}

		public Locator(Locator locator)
		{
			this.components = new SyncTable<Type, Component>(locator.components);
		}

		#region Pebskovi
		public LocatorContext<T> Register<T, TInstance>(LocatorMode mode, Func<T> creator, Action<T> resetter)
			where T : class
			where TInstance : class, T
		{
			return this.Register<T, TInstance>(new LocatorContext<T>(mode, creator, resetter).InstanceOf<TInstance>());
		}

		public LocatorContext<T> Register<T, TInstance>(LocatorContext<T> context)
			where T : class
			where TInstance : class, T
		{
			// Both the service type and the concrete type point to one context, so lookups by
			// runtime type find it for objects of type TInstance.
			this.components.Add(typeof(T), context);
			this.components.Add(typeof(TInstance), context);

			return context;
		}
		#endregion

		internal Collection<UnknownItem> GetState()
		{
			var collection = new Collection<UnknownItem>(this.components.Keys.Count);
			foreach (var key in this.components.Keys)
			{
				collection.Add(new UnknownItem(key.Name, this.components.GetValue(key).GetState()));
			}
			// An ordinal sort by type name keeps the state listing in a stable order.
			collection.Sort((a, b) => String.CompareOrdinal(a.Name, b.Name));
			return collection;
		}

		internal void RegisterInternal(Type type, IServiceContext context)
		{
			this.components.Add(type, context as Component);
		}

		public LocatorContext<T> Register<T>(LocatorMode mode, Func<T> creator, Action<T> resetter)
			where T : class
		{
			// InstanceOf<T> runs so that Pooling-mode registrations get their pool.
			return this.Register<T>(new LocatorContext<T>(mode, creator, resetter).InstanceOf<T>());
		}

		#region Pebskovi
		internal LocatorContext<T> Register<T>(LocatorContext<T> context)
			where T : class
		{
			this.components.Add(typeof(T), context);
			return context;
		}
		#endregion

		public T Get<T>()
		{
			return this.Resolve<T>();
		}

		public Object Get(Type type)
		{
			Component component;
			if (this.components.TryGetValue(type, out component))
				return component.GetInstance();

			throw new ArgumentException(String.Format("Unregistered type of '{0}'", type.FullName));
		}

		public T Resolve<T>()
		{
			return (T)this.Get(typeof(T));
		}

		public T TryResolve<T>()
		{
			Component component;
			if (this.components.TryGetValue(typeof(T), out component))
				return (T)component.GetInstance();

			return default(T);
		}

		public void Release(Object value)
		{
			var type = value.GetType();
			Component component;

			// Here an object whose runtime type has no registration is ignored, while the generic
			// Release throws for the same case.
			if (this.components.TryGetValue(type, out component))
			{
				component.Release(value);
				return;
			}
		}

		public void Release<T>(T instance)
		{
			var type = instance.GetType();
			Component component;

			if (this.components.TryGetValue(type, out component))
			{
				component.Release(instance);
				return;
			}

			throw new ApplicationException(string.Format("Type '{0}' ({1}) is not registered!", instance.GetType().FullName, type.FullName));
		}

		public void Remove<T>(T instance)
		{
			var type = instance.GetType();
			Component component;

			if (this.components.TryGetValue(type, out component))
			{
				component.Remove(instance);
				return;
			}

			throw new ApplicationException(string.Format("Type '{0}' ({1}) is not registered!", instance.GetType().FullName, type.FullName));
		}
	}
}
