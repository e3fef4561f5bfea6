/*
 * Spreads work over a set of single-thread Worker instances, choosing one by hash modulo the
 * worker count, so values with the same hash reach the same worker. SetThreads grows or shrinks
 * the set and moves queued items. When growing, it moves them only from workers holding at least
 * 10000 items; when shrinking, it moves them from every removed worker. Clean, Close, Suspend,
 * Resume and monitoring are forwarded to each inner worker, and this object never processes items
 * itself.
 */
using System;
using System.Runtime.ExceptionServices;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Net;
using Drarorel.Runtime;
using Drarorel.Utilities;

namespace Drarorel.Threading
{
    public sealed class MultiWorker<TValue> : WorkerModel
    {
        #region --- Fields ---

        private readonly Action<TValue> handler;
        private readonly Boolean unique;
        /// <summary>
        /// The list is ordered by index, and Enqueue's modulo depends on that order, so changing
        /// the count maps hashes to different workers.
        /// </summary>
        private readonly Collection<Worker<TValue>> workers;

        #endregion

        #region --- Methods ---

        internal MultiWorker(String name, Action<TValue> handler, Int32 defaultThreads, Boolean unique, TimeSpan timeout)
            : base(name, defaultThreads, timeout, false)
        {
            // The same handler is given to every inner worker, and it is also called directly when
            // shrinking to zero workers.
            if ((this.handler = handler) == null)
            {
                throw new ArgumentNullException("handler");
            }
            this.unique = unique;
            this.workers = new Collection<Worker<TValue>>(2);
            this.SetThreads(this.RequireThreads);
        }

        #endregion

        #region --- Properties ---

        public override String Type { get { return "multi"; } }

        public override Int32 Threads
        {
            // workers is assigned in the constructor body, after the base constructor returns, so
            // a read before then finds null and reports 0.
            get { return this.workers == null ? 0 : this.workers.Count; }
        }

        #endregion

        #region --- Functions ---

        internal override void SetThreads(Int32 count)
        {
            // Accepts 0 to 1000; a count of zero closes every inner worker.
            if (count < 0 || count > 1000) throw new ArgumentException("Multi worker is not in range {0, 1000}");

            // Marks the worker active so that OnChanged resizes it after configuration changes.
            this.activated = true;
            if (this.workers.Count == count) return;
            if (this.workers.Count < count)
            {
                Int32 cnt = this.workers.Count;
                for (Int32 i = this.workers.Count; i < count; i++)
                {
                    // Each new worker gets a two-digit suffix, for example _m02, and one thread.
                    this.workers.Add(new Worker<TValue>(this.name + "_m" + i.ToString("00"), handler, 1, unique, this.section.Timeout));
                }

                // Redistribute queues
                for (int j = 0; j < cnt; j++)
                {
                    Worker<TValue> worker = this.workers[j];
                    // Only workers with at least 10000 queued items are drained; a smaller backlog
                    // stays where it is.
                    if (worker.QueueCount < 10000) continue;
                    Int32 index = 0;
                    foreach (Worker<TValue>.Entry entry in worker.ToQueueList(true))
                    {
                        // Drained items are dealt round-robin over all workers, new ones included.
                        // When growing from 2 to 4, one worker's items go to workers 0, 1, 2, 3, 0
                        // and so on, without regard to their original hashes.
                        this.Enqueue(index++ % this.workers.Count, entry.Value);
                    }
                }
            }
            else if (this.workers.Count > count)
            {
                Collection<Worker<TValue>> splits = new Collection<Worker<TValue>>(10);
                // Workers are removed from the end. Inserting at position 0 keeps splits in their
                // original order, so splits[j] was the worker at index count + j.
                for (int i = this.workers.Count - 1; i >= count; i--)
                {
                    splits.Insert(0, this.workers[i]);
                    this.workers.RemoveAt(i);
                }

                // Redistribute close and redistribute queues
                for (int j = 0; j < splits.Count; j++)
                {
                    try
                    {
                        Worker<TValue> worker = splits[j];
                        // Each removed worker is closed first and its pending items are then
                        // re-enqueued. The index count + j is reduced modulo the new count, so the
                        // items land on a surviving worker; with none left, the handler takes them
                        // here.
                        worker.Close();
                        foreach (Worker<TValue>.Entry entry in worker.ToQueueList(true))
                        {
                            // For example, shrinking from 4 to 2 makes old workers 2 and 3 (j = 0
                            // and 1) hand their items to indexes (2+0) % 2 = 0 and (2+1) % 2 = 1.
                            if (this.workers.Count == 0) this.handler(entry.Value);
                            else this.Enqueue(this.workers.Count + j, entry.Value);
                        }
                    }
                    catch (Exception exc)
                    {
                        // A failure with one removed worker is logged, and the remaining removed
                        // workers are still handled.
                        Logger.WriteError(exc);
                    }
                }
            }
        }

        internal override void Clean()
        {
            foreach (Worker<TValue> worker in this.workers)
            {
                worker.Clean();
            }
        }

        internal override void Close()
        {
            foreach (Worker<TValue> worker in this.workers)
            {
                worker.Close();
            }
            // Clearing after closing leaves Threads at 0.
            this.workers.Clear();
        }

        protected override void OnProcess(Object state)
        {
            // Items run only on the inner workers' threads.
            throw new NotSupportedException();
        }

        internal override void OnChanged()
        {
            if (!this.activated) return;
            this.SetThreads(this.RequireThreads);
        }

        internal override void OnMonitor()
        {
            foreach (Worker<TValue> worker in this.workers)
            {
                worker.OnMonitor();
            }
        }

        internal override Collection<WorkerModel> ToWorkers()
        {
            return new Collection<WorkerModel>(this.workers.To(w => (WorkerModel)w));
        }

        public override void Suspend()
        {
            base.Suspend();
            foreach (Worker<TValue> worker in this.workers)
            {
                worker.Suspend();
            }
        }

        public override void Resume()
        {
            base.Resume();
            foreach (Worker<TValue> worker in this.workers)
            {
                worker.Resume();
            }
        }

        #endregion

        #region --- Public ---

        public Boolean Enqueue(Int64 hash, TValue value)
        {
            // A single worker skips the modulo; with 3 workers, hash 10 goes to index 1. With no
            // workers, the modulo divides by zero and throws DivideByZeroException.
            Int32 index = workers.Count == 1 ? 0 : (Int32)(hash % workers.Count);
            return this.workers[index].Enqueue(value);
        }

        #endregion
    }
}
