/*
 * Spreads items over a list of Worker instances, choosing one by hash modulo the worker count, so
 * equal hashes land on the same worker while the count stays the same. SetThreads grows or shrinks
 * that list. New workers take over part of any old worker's backlog of 10000 or more. Removed
 * workers are closed and their queues are moved to the survivors, or run inline when none is left.
 * Suspend, Resume, Clean, Close and OnMonitor are passed on to every worker; the multi worker
 * itself processes nothing.
 */
namespace Drarorel.Threading
{
    using System;
    using System.Collections.Generic;
    using Diagnostics;
    using Utilities;

    public sealed class MultiWorker<TValue>: WorkerModel
    {
        #region Fields

        // model
        private readonly Action<TValue> handler;
        private readonly bool unique;

        // running
        private readonly List<Worker<TValue>> workers;

        #endregion

        #region Constructors

        internal MultiWorker(string name, Action<TValue> handler, int defaultThreads, bool unique, TimeSpan timeout)
            : base (name, defaultThreads, timeout, false)
        {
            this.handler = handler ?? throw new ArgumentNullException("handler");
            this.unique  = unique;
            this.workers = new List<Worker<TValue>>(2); // workers contains threads
            // Workers are built at construction, so the multi worker is activated right away.
            this.SetThreads(this.RequireThreads);
        }

        #endregion

        #region Properties

        public override string                     Type { get { return "multi"; } }
        public override int                     Threads { get { return this.workers == null ? 0 : this.workers.Count; } }

        #endregion

        #region Methods

        /// <summary>
        /// A multi worker holds no semaphore of its own: suspending and resuming go to its workers.
        /// </summary>
        public override void Suspend()
        {
            this.suspend = true;
            foreach (Worker<TValue> worker in this.workers)
                worker.Suspend();
        }

        public override void Resume()
        {
            this.suspend = false;
            foreach (Worker<TValue> worker in this.workers)
                worker.Resume();
        }

        internal override void SetThreads(int count)
        {
            // Counts from 0 through 1000 are accepted; 0 removes every worker.
            if (count < 0 || count > 1000)
                throw new ArgumentException("Multi worker is not in range {0, 1000}");

            this.activated = true;
            if (this.workers.Count == count)
                return; // unchanged

            // new threads
            if (this.workers.Count < count)
            {
                int oldCount = this.workers.Count;
                for (int index = this.workers.Count; index < count; ++index)
                    this.workers.Add(new Worker<TValue>(this.name + "_m" + index.ToString("00"), handler, 1, unique, this.section.Timeout));

                // rebalance count queue
                for (int index = 0; index < oldCount; ++index)
                {
                    Worker<TValue> worker = this.workers[index];
                    if (worker.QueueCount < 10000)
                        continue; // no change

                    int counter = 0;
                    // Entries are dealt round-robin over the enlarged list, e.g. growing from 2 to
                    // 4 workers sends them to workers 0, 1, 2, 3, 0 and so on.
                    foreach (Worker<TValue>.Entry entry in worker.ToQueueList(true))
                        this.Enqueue(counter++ % this.workers.Count, entry.Value);
                }
            }
            // remove threads
            else if (this.workers.Count > count)
            {
                List<Worker<TValue>> removed = new List<Worker<TValue>>(10);
                // Workers are taken from the end; Insert(0) keeps removed in their original order.
                for (int index = this.workers.Count - 1; index >= count; --index)
                {
                    removed.Insert(0, this.workers[index]);
                    this.workers.RemoveAt(index);
                }

                for (int index = 0; index < removed.Count; ++index)
                {
                    try
                    {
                        Worker<TValue> worker = removed[index];
                        // Closed first so it stops taking items, then its leftover queue is handed
                        // to the remaining workers, or to the handler here when none is left.
                        worker.Close();
                        // The hash count + index modulo count equals index modulo count, e.g.
                        // shrinking 5 to 2 sends the leftovers of removed workers 0, 1, 2 (former
                        // 2, 3, 4) to workers 0, 1, 0.
                        foreach (Worker<TValue>.Entry entry in worker.ToQueueList(true))
                            if (this.workers.Count == 0) this.handler(entry.Value);
                            else this.Enqueue(this.workers.Count + index, entry.Value);
                    }
                    catch (Exception ex)
                    {
                        // A failing removal is logged and the loop moves on to the next removed
                        // worker.
                        Logger.WriteError(ex);
                    }
                }
            }
        }
        internal override void Clean()
        {
            foreach (Worker<TValue> worker in this.workers)
                worker.Clean();
        }
        internal override void Close()
        {
            foreach (Worker<TValue> worker in this.workers)
                worker.Close();
            this.workers.Clear();
        }

        protected override void OnProcess(object state)
        {
            // Items are handled by the sub-workers, so this base processing hook is unsupported.
            throw new NotSupportedException();
        }

        internal override void OnChanged()
        {
            if (this.activated == false)
                return;

            // Nothing to do when the required count already matches; a required count of 0 always
            // goes on to SetThreads.
            if (this.RequireThreads != 0 && this.RequireThreads == this.Threads)
                return;

            int require = this.RequireThreads;
            lock (this.syncThreads)
            {
                this.SetThreads(require);
            }
        }
        internal override void OnMonitor()
        {
            foreach (Worker<TValue> worker in this.workers)
                worker.OnMonitor();
        }
        internal override List<WorkerModel> ToWorkers()
        {
            return this.workers.ConvertAll<WorkerModel>((worker) => worker);
        }

        // enqueue

        public bool Enqueue(long hash, TValue value)
        {        
            lock (this.syncThreads)
            {
                // With one worker the modulo is skipped; otherwise e.g. hash 10 over 4 workers
                // picks worker 2. The lock keeps the list from changing between choosing the index
                // and enqueuing.
                int index = this.workers.Count != 1 ? (int)(hash % this.workers.Count) : 0;
                return this.workers[index].Enqueue(value);
            }
        }

        #endregion
    }
}
