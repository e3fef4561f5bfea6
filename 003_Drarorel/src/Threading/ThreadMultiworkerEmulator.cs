/*
 * Runs IMultiWorkerItem handlers on one shared MultiWorker where real threads are unavailable.
 * Spawn registers an item once, queues it under an id taken from the current thread count and
 * grows the worker by one thread, whose callback calls the item's ThreadHandler. Destroy drops the
 * registration and sets the item's Stopped flag.
 */
using System;

using Drarorel.Collections;




namespace Drarorel.Threading
{

    /// <summary>
    /// Provides the emulation of the thread multiworker class
    /// where the multithreading is not available.
    /// </summary>
    internal static class ThreadMultiworkerEmulator
    {
        private static object syncRoot;
        private static MultiWorker<IMultiWorkerItem> worker;
        /// <summary>
        /// Tracks spawned items so Spawn skips duplicates and Destroy skips unknown items.
        /// </summary>
        private static SyncTable<IMultiWorkerItem, long> itemHashes;


        static ThreadMultiworkerEmulator()
        {
            syncRoot = new object();
            itemHashes = new SyncTable<IMultiWorkerItem, long>();

            string id = "threadMultiworkerEmulator";
            Action<IMultiWorkerItem> clb = delegate(IMultiWorkerItem item) { item.ThreadHandler(); };

            worker = WorkerFactory.CreateMulti(
                id, clb,
                1, false, false, 0);
        }


        public static void Spawn(IMultiWorkerItem item)
        {
            if (item == null) return;

            lock (syncRoot)
            {
                if (itemHashes.ContainsKey(item)) return;

                // The id is taken before the count grows, e.g. with 1 thread the item gets id 0
                // and the worker moves to 2.
                long id = worker.Threads - 1;

                itemHashes.Add(item, id);

                worker.Enqueue(id, item);
                worker.SetThreads(worker.Threads + 1);
            }
        }


        public static void Destroy(IMultiWorkerItem item)
        {
            if (item == null) return;

            lock (syncRoot)
            {
                if (!itemHashes.ContainsKey(item)) return;


                // Removing the entry lets the same item be spawned again later.
                itemHashes.Remove(item);

                item.Stopped = true;
            }
        }
    }
}
