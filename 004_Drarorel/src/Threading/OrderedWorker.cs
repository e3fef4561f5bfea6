/*
 * Processes values on several threads while keeping values that share a key in order. With one
 * thread, or for a prioritized value, the value goes straight onto a shared queue that all threads
 * drain. Otherwise a single coordinator thread appends the value to its key's queue and releases
 * it to the shared queue only while it is that key's sole entry. A thread that finishes an ordered
 * value reports Finished, and the coordinator then releases the next value of that key, so a key's
 * values run one after another.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Runtime;
using Drarorel.Serialization.Json;
using Drarorel.Utilities;

namespace Drarorel.Threading
{
    public sealed class OrderedWorker<TValue> : WorkerModel
    {
        #region class Action

        private enum Action : Byte
        {
            Created = 0,
            Finished = 1,
        }

        #endregion

        #region class Entry

        private struct Entry
        {
            /// <summary>
            /// Creation time in ticks. DurationTicks measures how long the entry has waited, and a
            /// default Entry has 0, which IsEmpty reports.
            /// </summary>
            private readonly Int64 Ticks;
            public readonly Int64 Hash;
            public readonly TValue Value;
            /// <summary>
            /// True only for entries routed through the coordinator, and only these report Finished
            /// when done.
            /// </summary>
            public readonly Boolean Ordered;

            public Entry(Int64 hash, TValue value) : this(hash, value, false) { }

            public Entry(Int64 hash, TValue value, Boolean ordered)
            {
                this.Hash = hash;
                this.Value = value;
                this.Ordered = ordered;
                this.Ticks = DateTime.UtcNow.Ticks;
            }

            public Int64 DurationTicks { get { return DateTime.UtcNow.Ticks - this.Ticks; } }

            public Boolean IsEmpty { get { return Ticks == 0; } }

            public override String ToString()
            {
                TValue value = this.Value;
                return value.ToString();
            }
        }

        private struct EntryAction
        {
            public readonly Action Action;
            public readonly Entry Entry;

            public EntryAction(Action action, Entry entry)
            {
                this.Action = action;
                this.Entry = entry;
            }
        }

        #endregion

        #region class Queue

        /// <summary>
        /// Key queue held by the coordinator. Reset throws while entries remain, Free clears the
        /// queue, and Dispose hands it to InstanceProvider.
        /// </summary>
        private sealed class OrderQueue : Queue<Entry>, IPoolable, IDisposable
        {
            private PoolableMode mode;
            public OrderQueue() : base(2) { }
            public PoolableMode Mode { get { return mode; } set { mode = value; } }
            public Int32 Capacity { get { return Count; } }
            public void Reset()
            {
                if (Count > 0) throw new ApplicationException(String.Format("OrderedWorker.Queue cannot return queue to factory. Count '{0}' of entries is not 0!", Count));
            }

            public void Free()
            {
                Clear();
            }
            public void Dispose()
            {
                InstanceProvider.Release(this);
            }
        }

        #endregion

        #region --- Fields ---

        private readonly Action<TValue> handler;
        private Func<Exception, TValue, Boolean> errorHandler;
        /// <summary>
        /// Entries ready to run. Every processing thread takes from this queue after waiting on the
        /// inherited semaphore, which receives one permit per entry added.
        /// </summary>
        private readonly ConcurrentQueue<Entry> queue;
        private WorkerThread coordinatorThread;
        private readonly SemaphoreSlim coordinatorSemaphore;
        /// <summary>
        /// Created and Finished requests for the coordinator; coordinatorSemaphore receives one
        /// permit per request.
        /// </summary>
        private readonly ConcurrentQueue<EntryAction> requests;
        /// <summary>
        /// Zero makes each hash its own key. A positive value folds hashes by modulo, so with 16
        /// segments, hashes 3 and 19 share key 3 and run one after the other.
        /// </summary>
        private readonly Int32 ordersSegments;
        private readonly Table<Int64, OrderQueue> orders;
        /// <summary>
        /// Counts values accepted but not yet taken by a processing thread, including those still
        /// waiting in a key queue; QueueCount reports this number.
        /// </summary>
        private Int32 ordersQueueCount;

        #endregion

        #region --- Methods ---

        internal OrderedWorker(String name, Action<TValue> handler, Int32 defaultThreads, Int32 ordersSegments, TimeSpan timeout)
            : base(name, defaultThreads, timeout, true)
        {
            if ((this.handler = handler) == null)
            {
                throw new ArgumentNullException("handler");
            }
            if (ordersSegments < 0)
            {
                throw new ArgumentOutOfRangeException("ordersSegments");
            }
            this.queue = new ConcurrentQueue<Entry>();
            this.requests = new ConcurrentQueue<EntryAction>();
            this.ordersSegments = ordersSegments;
            this.orders = new Table<Int64, OrderQueue>(10);
            this.coordinatorSemaphore = new SemaphoreSlim(0, Int32.MaxValue);
            CacheUtil.Add("fw-worker_" + this.name, this.queue);
        }

        public override String Type { get { return "ordered"; } }

        /// <summary>
        /// Get a number of entries in queue.
        /// </summary>
        public override Int32 QueueCount { get { return ordersQueueCount; } }

        #endregion

        #region --- Internal ---

        internal override void SetThreads(int value)
        {
            base.SetThreads(value);
            // The coordinator exists only with more than one thread. With one thread, Enqueue
            // bypasses it, because that thread takes entries from the shared queue in arrival
            // order.
            if (this.Threads > 1 && this.coordinatorThread == null)
            {
                this.coordinatorThread = new WorkerThread(OnCoordinatorProcess, "Worker_" + this.name + "_coordinator", null);
            }
            else if (this.Threads <= 1 && this.coordinatorThread != null)
            {
                this.coordinatorThread.Close(DateTimeUtil.TS_SECONDS_01);
                this.coordinatorThread = null;
            }
        }

        internal override void Close()
        {
            base.Close();
            try
            {
                if (this.coordinatorThread != null)
                {
                    this.coordinatorThread.Close(DateTimeUtil.TS_SECONDS_01);
                    // The released permits let a coordinator still blocked in Wait return before
                    // the semaphore is disposed.
                    this.coordinatorSemaphore.Release(10);
                    this.coordinatorSemaphore.Dispose();
                }
            }
            catch (Exception exc)
            {
                Logger.WriteError(exc);
            }
        }
        #endregion

        #region --- Public ---

        /// <summary>
        /// Handles error and returns true when item should be requeued.
        /// </summary>
        public void RegisterErrorHandler(Func<Exception, TValue, Boolean> handler)
        {
            this.errorHandler = handler;
        }

        public Boolean Enqueue(Int64 hash, TValue value, Boolean prioritize = false)
        {
            if (value == null) throw new ArgumentNullException("value");

            // Threads are created on the first Enqueue when the worker is not yet active.
            if (!this.activated) this.SetThreads(this.RequireThreads);
            InterlockedUtil.Increment(ref this.ordersQueueCount);

            // Prioritized values skip the coordinator and key ordering and are stored with hash 0,
            // so they can run before or alongside earlier values of the same key.
            if (this.Threads == 1 || prioritize)
            {
                queue.Enqueue(new Entry(0, value));
                // While suspended, no permit is released here, and the entry stays in the queue.
                if (!this.suspend) this.semaphore.Release();
            }
            else
            {
                // The hash travels with the entry so that the coordinator finds the same key queue
                // on both Created and Finished.
                this.requests.Enqueue(new EntryAction(Action.Created, new Entry(hash, value, true)));
                if (!this.suspend) this.coordinatorSemaphore.Release();
            }
            return true;
        }

        protected override void OnThreadResetted(Object value, Boolean timeOut)
        {
            // Only timeouts reach the error handler here, and only when one is registered; value
            // is the entry the thread stored in Container.
            if (this.errorHandler != null && timeOut)
            {
                Entry entry = (Entry)value;
                if (this.errorHandler(new TimeoutException(String.Format("Worker [{0}] thread timeout!", this.name)), entry.Value))
                {
                    // Requeued as is, so an ordered item stays the head of its key queue.
                    InterlockedUtil.Increment(ref this.ordersQueueCount);
                    queue.Enqueue(entry);
                    if (!this.suspend) this.semaphore.Release();
                }
            }
        }
        #endregion

        #region --- Overrides ---

        /// <summary>
        /// Coordinator loop: it takes one permit per request, finds or creates the key queue for
        /// the request, updates that queue and, when allowed, releases the queue's head to the
        /// shared queue.
        /// </summary>
        private void OnCoordinatorProcess(Object state)
        {
            WorkerThread worker = state as WorkerThread;
            String owner = worker == null ? Thread.CurrentThread.Name : worker.Name;
            Boolean finished = false;
            EntryAction action = new EntryAction();

            while (!finished && !worker.Stopped)
            {
                try
                {
                    while (!worker.Stopped)
                    {
                        this.coordinatorSemaphore.Wait();
                        if (suspend || !requests.TryDequeue(out action)) continue;

                        // Finished carries the same hash as Created, so both requests map to the
                        // same key.
                        Int64 oid = this.ordersSegments == 0 ? action.Entry.Hash : action.Entry.Hash % this.ordersSegments;
                        OrderQueue orderQueue;
                        if (!this.orders.TryGetValue(oid, out orderQueue))
                        {
                            this.orders.Add(oid, orderQueue = new OrderQueue());
                        }

                        Boolean sendToProcess = false;
                        switch (action.Action)
                        {
                            case Action.Created:
                                orderQueue.Enqueue(action.Entry);
                                // A new entry is released only when it is alone in its key queue;
                                // otherwise an earlier value of that key is still waiting or
                                // running, and this one waits behind it.
                                sendToProcess = orderQueue.Count == 1;
                                break;
                            case Action.Finished:
                                // Only heads are ever released, so the head is the value that just
                                // finished.
                                if (orderQueue.Count > 0) orderQueue.Dequeue();
                                sendToProcess = true;
                                break;
                        }

                        // Example: values A and B share a key. A's Created releases A, and B's
                        // Created only queues B. A's Finished removes A and releases B. B's
                        // Finished then empties the queue, and the key is dropped from the table.
                        if (sendToProcess && orderQueue.Count > 0)
                        {
                            queue.Enqueue(orderQueue.Peek());
                            if (!this.suspend) this.semaphore.Release();
                        }
                        else if (orderQueue.Count == 0)
                        {
                            this.orders.Remove(oid);
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    finished = true;
                }
                catch (ThreadInterruptedException)
                {
                    finished = true;
                }
                catch (Exception exc)
                {
                    // Other failures are logged, and the outer loop resumes waiting for requests.
                    try
                    {
                        Logger.WriteError(exc, owner, action.ToString());
                    }
                    catch (Exception e)
                    {
                        Logger.WriteError(e, owner, "ToString() error!\r\n" + exc);
                    }
                }
                finally
                {
                    // The thread is closed once it has finished or been stopped; errors from
                    // closing are ignored.
                    if (finished || worker.Stopped)
                    {
                        try
                        {
                            this.CloseThread(worker);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loop run by each processing thread: it takes one permit and one entry, runs the handler,
        /// and reports Finished for ordered entries.
        /// </summary>
        protected override void OnProcess(Object state)
        {
            WorkerThread worker = state as WorkerThread;
            String owner = "worker." + name;
            Boolean finished = false;
            Boolean errorProcessed = false;
            Boolean processing = false;
            Entry value = new Entry();

            while (!finished && !worker.Stopped)
            {
                try
                {
                    while (!worker.Stopped)
                    {
                        // After the error handler asks for a retry, the wait and dequeue are
                        // skipped and value still holds the failed entry. The entry runs again
                        // without taking another permit or decrementing the count a second time.
                        if (!errorProcessed) this.semaphore.Wait();
                        if (!errorProcessed && (suspend || !queue.TryDequeue(out value))) continue;

                        // queuePeak records the largest count seen before this take.
                        this.queuePeak = Math.Max(this.queuePeak, ordersQueueCount);
                        if (!errorProcessed) InterlockedUtil.Decrement(ref this.ordersQueueCount);
                        errorProcessed = false;
                        // The entry's wait since creation is added to queueTicks; a retried entry
                        // adds its full age again.
                        InterlockedUtil.Add(ref queueTicks, value.DurationTicks);
                        InterlockedUtil.Increment(ref counter);

                        // Container and StartTime record the running entry and its start for the
                        // base class; StartTime returns to MinValue once the handler has returned.
                        worker.Container = value;
                        processing = true;
                        worker.StartTime = DateTime.UtcNow;
                        this.handler(value.Value);
                        PerfCounter.Increment("worker", name, worker.StartTime);
                        worker.StartTime = DateTime.MinValue;

                        // Only items dispatched by the coordinator report Finished, which removes
                        // the key queue's head and dispatches the next item of that key.
                        if (value.Ordered)
                        {
                            this.requests.Enqueue(new EntryAction(Action.Finished, value));
                            if (!this.suspend) this.coordinatorSemaphore.Release();
                        }
                        processing = false;
                    }
                }
                catch (ThreadAbortException)
                {
                    finished = true;
                }
                catch (ThreadInterruptedException)
                {
                    finished = true;
                }
                catch (Exception exc)
                {
                    try
                    {
                        // ObjectDisposedException is logged only at trace level.
                        if (exc is ObjectDisposedException)
                        {
                            Logger.WriteTrace(exc, owner, value.IsEmpty ? String.Empty : value.ToString());
                        }
                        else
                        {
                            Logger.WriteError(exc, owner, value.IsEmpty ? String.Empty : value.ToString());
                        }
                        // The error handler returning true retries the same item on this thread;
                        // otherwise the item is dropped and Finished lets its key queue move on.
                        if (this.errorHandler != null && this.errorHandler(exc, value.Value)) errorProcessed = true;
                        else if (processing && value.Ordered)
                        {
                            // Reached only when processing is true, meaning the failure came from
                            // the handler call or later; an error from the wait or the dequeue
                            // reports no Finished.
                            this.requests.Enqueue(new EntryAction(Action.Finished, value));
                            if (!this.suspend) this.coordinatorSemaphore.Release();
                        }
                        processing = false;
                    }
                    catch (Exception e)
                    {
                        Logger.WriteError(e, owner, "ToString() error!\r\n" + exc);
                    }
                }
                finally
                {
                    if (finished || worker.Stopped)
                    {
                        try
                        {
                            this.CloseThread(worker);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        protected override void ToString(Boolean formated, JsonBuilder builder)
        {
            // Reports how many keys currently have a queue.
            builder.Write("orders", orders.Count);
        }

        #endregion
    }
}
