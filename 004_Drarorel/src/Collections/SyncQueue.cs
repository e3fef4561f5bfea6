/*
 * Provides a queue with locked dequeue, peek and enqueue, plus two ways to push items to the
 * front. Front insertion copies the current contents, clears the queue, enqueues the new items and
 * then re-enqueues the copy. All of this runs inside one lock, so no other locked call sees the
 * queue half rebuilt.
 */
using System.Collections.Generic;

namespace Drarorel.Collections
{
    public class SyncQueue<T> : Queue<T>
    {
        private readonly object syncRoot = new object();

        public SyncQueue()
        {}
        public SyncQueue(IEnumerable<T> collection)
            : base(collection)
        { }

        /// <summary>
        /// Exposed so callers can lock the same object around a sequence of calls.
        /// </summary>
        public object SyncRoot { get { return syncRoot; } }
        public bool IsEmpty { get { return this.Count == 0; } }

        public bool TryDequeue(out T result)
        {
            lock (syncRoot)
            {
                if (this.Count > 0)
                {
                    result = base.Dequeue();
                    return true;
                }
            }
            result = default(T);
            return false;
        }
        public bool TryPeek(out T result)
        {
            lock (syncRoot)
            {
                if (this.Count > 0)
                {
                    result = this.Peek();
                    return true;
                }
            }
            result = default(T);
            return false;
        }

        /// <summary>
        /// Example: a queue holding a, b holds x, y, a, b after a Prepend of x, y. The cost is
        /// linear in the queue's length.
        /// </summary>
        public void Prepend( IEnumerable<T> items )
        {
            lock ( syncRoot )
            {
                // make defensive copy of queue
                SyncQueue<T> tempQueue = new SyncQueue<T>(this);
                // clear existing queue
                this.Clear();

                // enqueue new items
                foreach (T item in items)
                {
                    base.Enqueue( item );
                }

                // re-enqueue old items
                foreach (T t in tempQueue)
                {
                    base.Enqueue(t);
                }
            }
        }
        public void PriorityEnqueue(T value)
        {
            lock (syncRoot)
            {
                // make defensive copy of queue
                SyncQueue<T> tempQueue = new SyncQueue<T>(this);
                // clear existing queue
                this.Clear();

                // enqueue new item at start
                base.Enqueue(value);

                // re-enqueue old items
                foreach (T t in tempQueue)
                {
                    base.Enqueue(t);
                }
            }
        }

        /// <summary>
        /// Hides Queue.Enqueue rather than overriding it, so calls made through a Queue&lt;T&gt;
        /// reference bypass the lock.
        /// </summary>
        public new void Enqueue(T value)
        {
            lock ( syncRoot )
            {
                base.Enqueue(value);
            }
        }
        /// <summary>
        /// Returns default(T) on an empty queue instead of throwing InvalidOperationException.
        /// </summary>
        public new T Dequeue()
        {
            T result;
            TryDequeue( out result );
            return result;
        }
    }
}
