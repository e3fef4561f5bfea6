/*
 * Runs a handler on a pool of threads while keeping items that share an order key in submission
 * order. Unordered items, and every item when only one thread exists, go straight into the shared
 * ready queue and wake a thread through the base semaphore. Ordered items are posted as Created
 * requests to a coordinator thread, which keeps a FIFO per key and moves only each key's head into
 * the ready queue. When a worker finishes that head it posts Finished, and the coordinator
 * releases the next one. Threads and the coordinator start lazily on the first Enqueue.
 */
namespace Drarorel.Threading
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading;
    using Diagnostics;
    using Net.Handlers;
    using Runtime;
    using Serialization.Json;
    using Utilities;
    using System.Linq;

    public sealed class OrderedWorker<TValue>: WorkerModel
    {
        #region Fields

        // model
        private readonly Action<TValue> handler;
        /// <summary>
        /// Optional; returning true asks for the failed or timed-out item to be run again.
        /// </summary>
        private Func<Exception, TValue, bool> errorHandler;

        // running      
        private readonly ConcurrentQueue<Entry> queue;        
        /// <summary>
        /// Created by the first Enqueue and null until then, which Close checks.
        /// </summary>
        private WorkerThread coordinatorThread;
        private readonly SemaphoreSlim coordinatorSemaphore;
        /// <summary>
        /// Created and Finished requests for the coordinator, which takes one per
        /// coordinatorSemaphore permit.
        /// </summary>
        private readonly ConcurrentQueue<EntryAction> requests;        
        
        // order
        private readonly int ordersSegments;
        /// <summary>
        /// Per-key FIFOs of ordered items; the head of each is the item released or running.
        /// Written only on the coordinator thread.
        /// </summary>
        private readonly Dictionary<long, OrderedWorker<TValue>.OrderQueue> orders;
        /// <summary>
        /// Items accepted by Enqueue or requeued and not yet taken by a worker, including ordered
        /// items still waiting behind their key.
        /// </summary>
        private int ordersQueueCount;

        #endregion

        #region Constructors

        internal OrderedWorker(string name, Action<TValue> handler, int defaultThreads, int ordersSegments, TimeSpan timeout)
            : base (name, defaultThreads, timeout, true)
        {
            this.handler = handler ?? throw new ArgumentNullException("handler");
            if (ordersSegments < 0)
                throw new ArgumentOutOfRangeException("ordersSegments");

            // running
            this.queue           = new ConcurrentQueue<Entry>();
            this.requests        = new ConcurrentQueue<EntryAction>();
            // 0 uses the hash itself as key; otherwise the key is hash modulo this, e.g. with 16,
            // hashes 3, 19 and 35 share key 3 and run one after another.
            this.ordersSegments  = ordersSegments;
            this.orders          = new Dictionary<long, OrderedWorker<TValue>.OrderQueue>(10);
            // Starts with no permits; each request posted while not suspended releases one.
            this.coordinatorSemaphore = new SemaphoreSlim(0, int.MaxValue);

            // statistics            
            CacheUtil.Add("__app_worker_" + this.name, this.queue);
        }

        #endregion

        #region Properties

        public override string                     Type { get { return "ordered"; } }
        /// <summary>
        /// Reports the shared backlog counter, not the ready queue's length.
        /// </summary>
        public override int                   QueueCount { get { return this.ordersQueueCount; } }

        #endregion

        #region Methods

        internal override void Close()
        {
            base.Close();
            
            try
            {
                if (this.coordinatorThread != null)
                {
                    this.coordinatorThread.Close(DateTimeUtil.TS_SECONDS_01);

                    // try to release semaphore (if somewhere waits)
                    this.coordinatorSemaphore.Release(10);
                    this.coordinatorSemaphore.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }
       
        internal override void Clean()
        {            
            this.queuePeak  = this.QueueCount;
            if (this.counter > 0)
            {
                InterlockedUtil.Exchange(ref this.counter, 1);
                this.counterPrev = 0;
            }
        }

        // register

        public void RegisterErrorHandler(Func<Exception, TValue, bool> handler)
        {
            // A later call replaces the earlier handler.
            this.errorHandler = handler;
        }        

        // enqueue

        public bool Enqueue(long hash, TValue value, bool priority = false)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            // lazy thread starts are required thread count of threads
            if (this.activated == false)
            {
                // Checked again under the lock so racing first calls start the threads and the
                // coordinator only once.
                lock (this.syncThreads)
                {
                    if (this.activated == false)
                    {
                        this.SetThreads(this.RequireThreads);

                        // coordinator startup
                        this.coordinatorThread = new WorkerThread(this.OnCoordinatorProcess, "Worker_" + this.name + "_coordinator");
                    }
                }
            }

            // without multi-threading preservation of orders make no sence and require more queue operations than main is required
            if (this.threads.Count == 1)
                hash = 0;

            // enqueue
            InterlockedUtil.Increment(ref this.ordersQueueCount);
            // Hash 0 or below, or the priority flag, bypasses ordering. The entry is stored with
            // hash 0, so the worker posts no Finished for it. Ordered items instead carry their
            // hash to the coordinator.
            if (hash <= 0 || priority == true)
            {
                this.queue.Enqueue(new Entry(0, value));
                // While suspended no permit is released, so the item waits in the queue.
                if (this.suspend == false)
                    this.semaphore.Release();
            }
            else
            {
                // Readiness is decided by the coordinator, which releases an ordered item only
                // when it is its key's head.
                this.requests.Enqueue(new EntryAction(Action.Created, new Entry(hash, value)));
                if (this.suspend == false)
                    this.coordinatorSemaphore.Release();                
            }
            return true;
        }

        // process
                
        protected override void OnThreadResetted(object value, bool timeOut)
        {
            if (this.errorHandler != null)
            {
                // Only timeouts reach the error handler here; other resets do nothing.
                if (timeOut == true)
                {
                    // The value is cast to Entry, the type OnProcess puts in the worker thread's
                    // Container.
                    Entry entry = (Entry)value;
                    // If the error handler returns true, the timed-out item is requeued as is, so
                    // an ordered item stays the head of its order queue.
                    if (this.errorHandler.Invoke(new TimeoutException(string.Format("Worker [{0}] thread timeout!", this.name)), entry.Value) == true)
                    {
                        InterlockedUtil.Increment(ref this.ordersQueueCount);
                        this.queue.Enqueue(entry);
                        if (this.suspend == false)
                            this.semaphore.Release();
                    }
                }
            }
        }
        private void OnCoordinatorProcess(object state)
        {
            WorkerThread w = state as WorkerThread;
            // Falls back to the current thread's name when state is not a WorkerThread.
            string name = w != null ? w.Name : Thread.CurrentThread.Name;
            bool coordinateOut = false;
            EntryAction action = default(EntryAction);

            while (coordinateOut == false && w.Stopped == false)
            {
                try
                {
                    while (w.Stopped == false)
                    {
                        // One permit per posted request; the loop then takes one request.
                        this.coordinatorSemaphore.Wait();
                        if (this.suspend == true)
                            continue;
                        if (this.requests.TryDequeue(out action) == false)
                            continue;

                        // input check
                        long hash = this.ordersSegments == 0 ? action.Entry.Hash : (action.Entry.Hash % this.ordersSegments);

                        // get order queue
                        if (this.orders.TryGetValue(hash, out OrderQueue queue) == false)
                            this.orders.Add(hash, queue = new OrderQueue());

                        // move action
                        bool inserted = false;
                        // Example for key 7 with items A then B: A Created makes count 1 and is
                        // released; B Created makes count 2 and waits; A Finished dequeues A and
                        // releases B; B Finished empties the queue and key 7 is removed.
                        switch (action.Action)
                        {
                            case Action.Created:
                                queue.Enqueue(action.Entry);
                                // Only a new head is released; later items wait for the Finished
                                // of the one before them.
                                inserted = queue.Count == 1;
                                break;

                            case Action.Finished:
                                // The finished item is the head, so dequeuing it exposes the next.
                                if (queue.Count > 0)
                                    queue.Dequeue();
                                inserted = true;
                                break;
                        }
                        if (inserted && queue.Count > 0)
                        {
                            // Peek leaves the item in place; it stays the head until its own
                            // Finished arrives.
                            this.queue.Enqueue(queue.Peek());
                            if (this.suspend == false)
                                this.semaphore.Release();
                        }
                        else if (queue.Count == 0)
                            this.orders.Remove(hash);
                    }
                }
                catch (ThreadAbortException)
                {
                    // Abort or interrupt ends the outer loop; other exceptions are logged and the
                    // loop resumes.
                    coordinateOut = true;
                }
                catch (ThreadInterruptedException)
                {
                    coordinateOut = true;
                }
                catch (Exception ex)
                {
                    try
                    {
                        Logger.WriteError(ex, name, action.ToString());
                    }
                    catch (Exception ex2)
                    {
                        Logger.WriteError(ex2, name, "ToString() error!\r\n" + ex.ToString());
                    }                    
                }
                finally
                {
                    // On exit the coordinator closes its own thread without waiting and passes it
                    // to CloseThread, under syncThreads.
                    if (coordinateOut == true || w.Stopped == true)
                    {
                        try
                        {
                            lock (this.syncThreads)
                            {
                                w.Close(TimeSpan.Zero);
                                this.CloseThread(w);
                            }
                        }
                        catch { /* without matter */ }
                    }
                }
            }
        }
        protected override void OnProcess(object state)
        {
            WorkerThread w = state as WorkerThread;
            string name = "worker." + this.name;
            bool aborted = false;
            bool retry = false;
            bool running = false;
            Entry entry = default(Entry);

            while (aborted == false && w.Stopped == false)
            {
                try
                {
                    while (w.Stopped == false)
                    {
                        this.semaphore.Wait();
                        if (this.suspend == true)
                            continue;
                        // A retry releases its own permit, so the same entry runs again on the
                        // next pass without dequeuing.
                        if (retry == false && this.queue.TryDequeue(out entry) == false)
                            continue;
                        retry = false;

                        // context
                        this.queuePeak = Math.Max(this.queuePeak, this.ordersQueueCount);
                        // The backlog counter falls when a worker takes an item. queueTicks gains
                        // the time since the entry was created, which for a requeued entry
                        // includes its earlier runs.
                        InterlockedUtil.Decrement(ref this.ordersQueueCount);
                        InterlockedUtil.Add(ref this.queueTicks, entry.DurationTicks);
                        InterlockedUtil.Increment(ref this.counter);
                        // Container holds the entry that OnThreadResetted casts back; StartTime is
                        // reset to MinValue once the handler returns.
                        w.Container = entry;
                        w.StartTime = DateTime.UtcNow;

                        // execute
                        running = true;
                        this.handler.Invoke(entry.Value);

                        // navigate
                        PerfCounter.Increment("worker", this.name, w.StartTime);
                        w.StartTime = DateTime.MinValue;
                        running = false;
                        // Only ordered entries report completion, which lets the coordinator
                        // release their key's next item.
                        if (entry.Hash > 0)
                        {
                            this.requests.Enqueue(new EntryAction(Action.Finished, entry));
                            if (this.suspend == false)
                                this.coordinatorSemaphore.Release();
                        }
                    }                                        
                }
                catch (ThreadAbortException)
                {
                    aborted = true;
                }
                catch (ThreadInterruptedException)
                {
                    aborted = true;
                }
                catch (Exception ex)
                {
                    try
                    {
                        // ObjectDisposedException is only traced. The entry is described only if
                        // one was dequeued, since a default Entry is empty.
                        if (ex is ObjectDisposedException)
                            Logger.WriteTrace(ex, name, !entry.IsEmpty ? entry.ToString() : string.Empty);
                        else
                            Logger.WriteError(ex, name, !entry.IsEmpty ? entry.ToString() : string.Empty);
                        if (this.errorHandler != null)
                        {
                            // A retried item keeps its order queue head; otherwise Finished is
                            // reported below.
                            if (this.errorHandler.Invoke(ex, entry.Value) == true)
                            {
                                retry = true; /* retry again */
                                InterlockedUtil.Increment(ref this.ordersQueueCount);
                                this.semaphore.Release();
                            }
                        }
                        // running is true only when the failure came after the handler was
                        // started, so an item that failed without retry still frees its key.
                        if (running == true && retry == false && entry.Hash > 0)
                        {
                            this.requests.Enqueue(new EntryAction(Action.Finished, entry));
                            if (this.suspend == false)
                                this.coordinatorSemaphore.Release();
                        }
                        running = false;
                    }
                    catch (Exception ex2)
                    {
                        Logger.WriteError(ex2, name, "ToString() error!\r\n" + ex.ToString());
                    }                    
                }
                finally
                {
                    if (aborted == true || w.Stopped == true)
                    {
                        try
                        {
                            // A stopping worker removes itself from the shared thread list.
                            lock (this.threads)
                            {
                                this.threads.Remove(w);
                            }
                        }
                        catch { /* without matter */ }
                    }
                }
            }
        }

        protected override void ToString(bool formated, JsonBuilder builder)
        {
            // Number of keys that currently hold waiting or running ordered items.
            builder.Write("orders", this.orders.Count);
        }

        #endregion

        #region Nested: EntryAction

        /// <summary>
        /// A coordinator request: a new ordered item or the completion of one.
        /// </summary>
        private struct EntryAction
        {
            public readonly Action Action;
            public readonly Entry Entry;

            public EntryAction(Action action, Entry entry)
            {
                this.Action = action;
                this.Entry  = entry;
            }
        }

        private enum Action : byte
        { 
            Created,
            Finished
        }

        #endregion

        #region Nested class: Entry

        private struct Entry
        {
            /// <summary>
            /// Creation time in UTC ticks; it is zero only for default(Entry), which IsEmpty
            /// reports.
            /// </summary>
            private readonly long Ticks;

            /// <summary>
            /// Above 0 for ordered items; 0 for items queued directly.
            /// </summary>
            public readonly long Hash;
            public readonly TValue Value;

            public Entry(long hash, TValue value)
            {
                this.Hash  = hash;
                this.Value = value;
                this.Ticks = DateTime.UtcNow.Ticks;
            }

            public long DurationTicks
            {
                get
                {
                    // Time elapsed since creation, e.g. 2 ms gives 20,000 ticks.
                    return DateTime.UtcNow.Ticks - this.Ticks;
                }
            }
            public bool IsEmpty
            {
                get
                {
                    return this.Ticks == 0; 
                }
            }

            public override string ToString()
            {
                TValue value = this.Value;
                return value.ToString();
            }
        }

        #endregion

        #region Nested class: OrderQueue

        /// <summary>
        /// A FIFO for one order key that can be pooled: Reset refuses a non-empty queue, Free
        /// clears it and Dispose returns it through InstanceProvider.
        /// </summary>
        private sealed class OrderQueue: Queue<Entry>, IDisposable, IPoolable
        {
            private PoolableMode mode;

            public OrderQueue() : base(2)
            { 
            }

            public PoolableMode Mode
            {
                get
                {
                    return this.mode;
                }
                set
                {
                    this.mode = value;
                }
            }
            public int Capacity
            {
                get
                {
                    // Reports the current item count, not the allocated size.
                    return this.Count;
                }
            }

            public void Reset()
            {
                if (this.Count > 0)
                    throw new ApplicationException(string.Format("OrderedWorker.Queue cannot return queue to factory. Count '{0}' of entries is not 0!", this.Count));
            }
            public void Free()
            {
                this.Clear();
            }
            public void Dispose()
            {
                InstanceProvider.Release(this);
            }
        }

        #endregion
    }
}
