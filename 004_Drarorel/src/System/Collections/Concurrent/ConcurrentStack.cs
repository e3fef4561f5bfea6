using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace System.Collections.Concurrent
{
	/// <summary>
	/// Stack with synchronized push and pop.
	/// </summary>
	public class ConcurrentStack<T> : Stack<T>
	{
		public ConcurrentStack()
		{
		}

		/// <summary>
		/// Tries to pop the item on top of the stack
		/// </summary>
		/// <param name="value">Out value, item that was on top of the stack</param>
		/// <returns>True if item was found and popped, false otherwise</returns>
		public bool TryPop(out T value)
		{
			// Count check and Pop are done under the same lock, so two callers cannot both pop the
			// last item. Any exception is swallowed and reported as false with a default value.
			lock (this.syncRoot)
			{
				try
				{
					if (base.Count > 0)
					{
						value = base.Pop();
						return true;
					}
				}
				catch
				{
				}
			}
			value = default(T);
			return false;
		}

		/// <summary>
		/// Pushes an item to the top of the stack
		/// </summary>
		/// <param name="item">The item to push</param>
		public void Push(T item)
		{
			// Hides Stack.Push. Calls made through a Stack<T> reference skip this lock, as do Pop
			// and Peek.
			lock (this.syncRoot)
			{
				base.Push(item);
			}
		}

		private readonly object syncRoot = new object();
	}
}
