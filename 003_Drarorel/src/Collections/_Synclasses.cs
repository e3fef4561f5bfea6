/*
 * Subclasses of Dictionary, Queue and Stack that add operations which run under a private lock
 * object. Only the methods declared here take that lock; inherited members do not, and the new
 * Enqueue and Dequeue replace the base ones only when called through a SyncQueue reference.
 */
namespace Drarorel.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class SyncDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        /////////////////////
        private readonly object syncRoot = new object();

        public SyncDictionary()
        {
        }

        /// <summary>
        /// Add inside the lock still throws ArgumentException for a key that is already present.
        /// </summary>
        public void TryAdd(TKey key, TValue value)
        {
            lock (this.syncRoot)
            {
                this.Add(key, value);
            }
        }


    }

    public class SyncQueue<T> : Queue<T>
    {
        private readonly Object syncRoot = new Object();

        public SyncQueue() { }
        public SyncQueue(IEnumerable<T> collection) : base(collection) { }

        /// <summary>
        /// Exposes the lock object so callers can hold it across several calls.
        /// </summary>
        public Object SyncRoot { get { return this.syncRoot; } }
        public Boolean IsEmpty { get { return base.Count == 0; } }

        public Boolean TryDequeue(out T result)
        {
            lock (this.syncRoot)
            {
                if (base.Count > 0)
                {
                    result = base.Dequeue();
                    return true;
                }
            }
            result = default(T);
            return false;
        }

        public Boolean TryPeek(out T result)
        {
            // Reads under the lock, so a concurrent TryDequeue cannot empty the queue between the
            // check and the Peek.
            lock (this.syncRoot)
            {
                if (base.Count > 0)
                {
                    result = base.Peek();
                    return true;
                }
            }
            result = default(T);
            return false;
        }

        /// <summary>
        /// Snapshots the current items, empties the queue, then enqueues items followed by the
        /// snapshot; example: queue [c, d] with items [a, b] becomes [a, b, c, d].
        /// </summary>
        public void Prepend(IEnumerable<T> items)
        {
            lock (this.syncRoot)
            {
                SyncQueue<T> previusItems = new SyncQueue<T>(this);
                this.Clear();
                foreach (T x in items) base.Enqueue(x);
                foreach (T x in previusItems) base.Enqueue(x);
            }
        }

        /// <summary>
        /// Uses the same rebuild as Prepend for a single value, so each call copies the whole
        /// queue.
        /// </summary>
        public void PriorityEnqueue(T value)
        {
            lock (this.syncRoot)
            {
                SyncQueue<T> previusItems = new SyncQueue<T>(this);
                this.Clear();
                base.Enqueue(value);
                foreach (T x in previusItems) base.Enqueue(x);
            }
        }

        public new void Enqueue(T value)
        {
            lock (this.syncRoot)
            {
                base.Enqueue(value);
            }
        }

        /// <summary>
        /// Returns default(T) on an empty queue instead of throwing.
        /// </summary>
        public new T Dequeue()
        {
            T result;
            this.TryDequeue(out result);
            return result;
        }
    }

    public class SyncStack<T> : Stack<T>
    {
        private readonly Object syncRoot = new Object();
        public SyncStack() { }

        /// <summary>
        /// Any exception from Pop is swallowed and reported as false.
        /// </summary>
        public Boolean TryPop(out T value)
        {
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
                catch { }
            }
            value = default(T);
            return false;
        }
    }
}
