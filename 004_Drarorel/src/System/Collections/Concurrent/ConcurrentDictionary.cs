/*
 * Makes SyncDictionary available under the ConcurrentDictionary name, without adding members.
 */
using Drarorel.Collections;

namespace System.Collections.Concurrent
{
	internal class ConcurrentDictionary<TK, TV> : SyncDictionary<TK, TV>
	{
		public ConcurrentDictionary()
		{
		}
	}
}
