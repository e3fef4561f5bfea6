/*
 * Holds one type's registration in a Locator and hands out instances by LocatorMode: Default makes
 * a new object per request, Singleton makes one lazily and reuses it, and Pooling takes objects
 * from an ObjectFactory stack and takes them back on Release. Create is the single point of
 * creation and counts every object it makes; GetState reports that count as total, next to the
 * pool's available count.
 */
namespace Drarorel.Runtime
{
	using System;
	using Drarorel.Collections;
	using Drarorel.Runtime.Model;
	using Drarorel.Utilities;

	public class LocatorContext<T> : Component
		where T : class
	{
		protected readonly LocatorMode mode;
		protected Func<T> creator;
		protected Action<T> resetter;
		protected Type instanceOf;

		protected T singleton;

		protected ObjectFactory<T> poolFactory;
		protected Int32 counter;

		public LocatorContext(LocatorMode mode, Func<T> creator, Action<T> resetter)
		{
			this.mode = mode;
			this.creator = creator;
			this.resetter = resetter;
		}

		#region Pebskovi
		public LocatorContext<T> InstanceOf<TInstance>()
			where TInstance : class, T
		{
			this.instanceOf = typeof(TInstance);

			switch (this.mode)
			{
				case LocatorMode.Default:
					break;
				case LocatorMode.Singleton:
					break;
				// The pool exists only after this runs, so in Pooling mode InstanceOf must come
				// before CreateInstance; Locator.Register always calls it.
				case LocatorMode.Pooling:
					this.poolFactory = new ObjectFactory<T>(this);
					break;
			}

			return this;
		}

		public LocatorContext<T> Resetter(Action<T> handler)
		{
			this.resetter = handler;
			return this;
		}
		#endregion

		public virtual T CreateInstance()
		{
			switch (this.mode)
			{
				case LocatorMode.Default:
					return this.Create();

				case LocatorMode.Singleton:
					// The unlocked null test skips the lock once the singleton exists, and the ??
					// inside the lock keeps two racing callers from both creating one.
					if (this.singleton == null)
					{
						lock (this)
						{
							this.singleton = this.singleton ?? this.Create();
						}
					}
					return this.singleton;

				case LocatorMode.Pooling:
					return this.poolFactory.Dequeue();

				default:
					throw new NotSupportedException();
			}
		}

		public override Object GetInstance()
		{
			return this.CreateInstance();
		}

		#region Pebskovi
		internal T Create()
		{
			InterlockedUtil.Increment(ref this.counter);
			// A supplied creator wins; otherwise InstanceUtil builds the type given to InstanceOf.
			return this.creator != null ? this.creator() : InstanceUtil.Create<T>(this.instanceOf);
		}
		#endregion

		public override void Release(Object value)
		{
			if (value == null)
				return;

			switch (this.mode)
			{
				// Default mode keeps nothing: an IPoolable is freed, otherwise an IDisposable is
				// disposed, and any other object is left alone.
				case LocatorMode.Default:
					{
						var reusable = value as IPoolable;
						if (reusable != null)
						{
							reusable.Free();
							return;
						}

						var disposable = value as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
					break;

				case LocatorMode.Pooling:
					if (value is IPoolable)
					{
						var reusable = value as IPoolable;
						// Only objects flagged Poolable, as ObjectFactory.Dequeue leaves them, go
						// back to the pool. Queued is still set on an object already returned, so
						// a second Release throws instead of pushing it twice.
						if (PoolableUtil.Has(reusable, PoolableMode.Poolable))
						{
							if (PoolableUtil.Has(reusable, PoolableMode.Queued))
								throw new ArgumentException(String.Format("Reusable '{0}' is already in queue!", value.GetType().Name));

							if (this.resetter != null)
								this.resetter((T)value);
							else
								reusable.Reset();

							this.poolFactory.Enqueue((T)value);
						}
						else if (PoolableUtil.Has(reusable, PoolableMode.None))
							this.Remove(reusable);
					}
					break;

				case LocatorMode.Singleton:
				default:
					break;
			}
		}

		#region Pebskovi
		/// <summary>
		/// Takes a pool-managed object out of the count and frees it; it is not pushed back to the
		/// pool.
		/// </summary>
		public override void Remove(Object value)
		{
			if (value is IPoolable)
			{
				var reusable = value as IPoolable;
				if (PoolableUtil.Has(reusable, PoolableMode.Poolable))
				{
					InterlockedUtil.Decrement(ref this.counter);
				}

				reusable.Free();
			}
		}

		public override CustomTable GetState()
		{
			var table = new CustomTable();
			table.Add("mode", this.mode.ToString());
			table.Add("creator", (this.creator != null));
			table.Add("resetter", (this.resetter != null));
			table.Add("instanceOf", this.instanceOf != null ? this.instanceOf.Name : null);
			table.Add("total", this.counter);
			// -1 marks a context that has no pool.
			table.Add("available", this.poolFactory == null ? -1 : this.poolFactory.Count);
			table.Add("capacities", this.poolFactory == null ? null : this.poolFactory.ToObjectSizes());

			return table;
		}
		#endregion
	}
}
