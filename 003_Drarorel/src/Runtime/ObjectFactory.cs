/*
 * Pool storage for one LocatorContext, kept as a thread-safe last-in first-out stack. Dequeue pops
 * a stored object or, when the stack is empty, asks the context to create and count a new one.
 * Dequeue and Enqueue set the IPoolable Mode flags that LocatorContext.Release checks to refuse an
 * object already in the pool.
 */
namespace Drarorel.Runtime
{
	using System;
	using System.Collections.Concurrent;
	using Drarorel.Runtime.Model;

	public sealed class ObjectFactory<T>
		where T : class
	{
		#region Filelds
		private readonly LocatorContext<T> locator;
		private readonly ConcurrentStack<T> stack;
		#endregion

		public ObjectFactory(LocatorContext<T> settgins)
		{
			this.locator = settgins;
			this.stack = new ConcurrentStack<T>();
		}

		#region Pebskovi
		public Int32 Count
		{
			get { return this.stack.Count; }
		}

		public T Dequeue()
		{
			T value;
			if (!this.stack.TryPop(out value))
				value = this.locator.Create();

			if (value is IPoolable)
				(value as IPoolable).Mode = PoolableMode.Poolable;

			return value;
		}

		public void Enqueue(T value)
		{
			if (value is IPoolable)
				(value as IPoolable).Mode = PoolableMode.Poolable | PoolableMode.Queued;

			this.stack.Push(value);
		}

		public void Remove(T value)
		{
			if (value is IPoolable)
				(value as IPoolable).Mode = PoolableMode.None;
		}

		public String ToObjectSizes()
		{
			return String.Empty;
		}
		#endregion
	}
}
