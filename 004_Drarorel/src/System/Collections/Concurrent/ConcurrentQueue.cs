/*
 * Makes SyncQueue available as ConcurrentQueue, with an empty constructor and one that fills the
 * queue from a collection.
 */
using Drarorel.Collections;
using System.Collections;
using System.Collections.Generic;

namespace System.Collections.Concurrent
{
	public class ConcurrentQueue<T> : SyncQueue<T>
	{
		public ConcurrentQueue()
		{
		}

		public ConcurrentQueue(IEnumerable<T> collection) : base(collection)
		{
		}
	}
}
