/*
 * Gives each spawned item its own thread inside one shared multi-worker. Spawn registers the item,
 * queues it under the current last thread index and then adds a thread. Destroy unregisters the
 * item and sets its Stopped flag. All registration changes run under one static lock, so indexes
 * and thread counts stay in step.
 */
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Utilities;
using Drarorel.Collections;

namespace Drarorel.Threading
{
	internal static class ThreadMultiworkerEmulator
	{
		static ThreadMultiworkerEmulator()
		{
			syncRoot = new object();
			itemHashes = new SyncTable<IMultiWorkerItem, long>();
			
			worker = WorkerFactory.CreateMulti<IMultiWorkerItem>("threadMultiworkerEmulator", delegate(IMultiWorkerItem item) { item.ThreadHandler(); }, 1, false, false, 0);
		}
		
		public static void Spawn(IMultiWorkerItem item)
		{
			if (item == null) return;
			
			lock (syncRoot)
			{
				// An item that is already registered is ignored, so it is never queued twice.
				if (itemHashes.ContainsKey(item)) return;
				
				if (worker.Threads == 0) worker.SetThreads(1);
				
				// The item gets the current last thread index, and a new thread is added
				// afterwards. For example, starting at one thread, the first item gets 0 and the
				// count becomes 2, and the next item gets 1 and the count becomes 3.
				long hash = worker.Threads - 1;
				
				itemHashes.Add(item, hash);
				
				worker.Enqueue(hash, item);
				
				worker.SetThreads(worker.Threads + 1);
			}
		}
		
		public static void Destroy(IMultiWorkerItem item)
		{
			if (item == null) return;
			
			lock (syncRoot)
			{
				if (!itemHashes.ContainsKey(item)) return;
				
				itemHashes.Remove(item);
				
				// The thread count is not reduced here, and Stopped is set only on items that are
				// still registered.
				item.Stopped = true;
			}
		}
		
		public static void Suspend()
		{
			worker.Suspend();
		}
		
		public static void Resume()
		{
			worker.Resume();
		}
		
		private static object syncRoot;
		private static MultiWorker<IMultiWorkerItem> worker;
		private static SyncTable<IMultiWorkerItem, long> itemHashes;
	}
}
