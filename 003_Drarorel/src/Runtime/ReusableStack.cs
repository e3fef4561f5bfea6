/*
 * Thread-safe pool of IPoolable objects of one type, built on ConcurrentStack. Pop hands out a
 * stacked object or creates a new one. Create tags a new object with the Poolable mode and counts
 * it in total. Push resets an object and stacks it with the Queued mode, and Remove untags,
 * uncounts and frees an object that leaves the pool. The Queued mode marks which objects sit in
 * the stack, so Push and Pop check it to catch an object returned twice or popped out of step.
 */
namespace Drarorel.Runtime
{
    using Drarorel.Diagnostics;
    using Drarorel.Utilities;
    using System;
    using System.Collections.Concurrent;

    public sealed class ReusableStack : ConcurrentStack<IPoolable>
    {
        /// <summary>
        /// Counts objects created by this pool and not yet removed, whether stacked or handed out;
        /// it changes only through InterlockedUtil.
        /// </summary>
        private int total;
        private readonly Type type;

        public ReusableStack(Type type)
        {
            this.type = type;
        }

        public int Total
        {
            get
            {
                return this.total;
            }
        }

        public IPoolable Create(IPoolable value)
        {
            // A null value is returned unchanged and is not counted.
            if (value != null)
            {
                value.Mode = PoolableMode.Poolable;
                InterlockedUtil.Increment(ref this.total);
            }
            return value;
        }

        /// <summary>
        /// This Push hides ConcurrentStack.Push rather than overriding it, so a call through a
        /// ConcurrentStack&lt;IPoolable&gt; reference skips these checks. An object without the
        /// Poolable mode is removed and freed instead of stacked, and false is returned.
        /// </summary>
        public bool Push(IPoolable value)
        {
            if (value == null)
            {
                return false;
            }
            if (!PoolableUtil.Has(value, PoolableMode.Poolable))
            {
                this.Remove(value);
                return false;
            }
            if (PoolableUtil.Has(value, PoolableMode.Queued))
            {
                throw new ArgumentException(string.Format("Reusable '{0}' is already in queue!", value.GetType().Name));
            }
            PoolableUtil.Set(value, PoolableMode.Queued);
            // Reset runs before the object becomes visible to other threads through the stack.
            value.Reset();
            base.Push(value);
            return true;
        }

        public IPoolable Pop(bool create = true)
        {
            IPoolable item;
            if (base.TryPop(out item))
            {
                if (!PoolableUtil.Has(item, PoolableMode.Queued))
                {
                    throw new ArgumentException(string.Format("Reusable '{0}' is not has flag 'InQueue'!", item.GetType().Name));
                }
                PoolableUtil.Remove(item, PoolableMode.Queued);
                return item;
            }
            // With create false, an empty stack yields null.
            if (create)
            {
                return this.Create(InstanceUtil.Create<IPoolable>(this.type, new object[0]));
            }
            return item;
        }

        public void Remove(IPoolable value)
        {
            if (value != null)
            {
                if (PoolableUtil.Has(value, PoolableMode.Queued))
                {
                    throw new ArgumentException(string.Format("Reusable '{0}' is already in queue cannot been removed!", value.GetType().Name));
                }
                // Total drops only while the Poolable mode is still present, so removing the same
                // object twice counts once.
                if (PoolableUtil.Has(value, PoolableMode.Poolable))
                {
                    PoolableUtil.Remove(value, PoolableMode.Poolable);
                    InterlockedUtil.Decrement(ref this.total);
                }
                // Errors from Reset or Free are logged and not rethrown, so Clear keeps going past
                // a failing object.
                try
                {
                    value.Reset();
                    value.Free();
                }
                catch (Exception exception)
                {
                    Logger.WriteError(exception, "Reusable.Remove." + value.GetType().Name, null, null, LogOutputFlags.None);
                }
            }
        }

        public void Clear()
        {
            // The count is taken once, so objects pushed by other threads during the loop may
            // stay; a null pop means another thread emptied the stack first.
            int count = this.Count;
            while (count-- > 0)
            {
                IPoolable value = this.Pop(false);
                if (value == null)
                {
                    break;
                }
                this.Remove(value);
            }
        }

        public override string ToString()
        {
            IPoolable[] items = this.ToArray();
            Array.Sort<IPoolable>(items, delegate (IPoolable a, IPoolable b) {
                return b.Capacity.CompareTo(a.Capacity);
            });
            using (TextBuilder builder = InstanceProvider.Get<TextBuilder>())
            {
                builder.Append("{\"total\":").Append(this.total).Append(",\"available\":").Append(base.Count).Append(",\"capacities\":\"");
                // Capacities are sorted largest first and listed only when the largest is above
                // zero, at most 100 of them. For example, capacities 8 and 4 give
                // "capacities":"8,4", and the Length decrement drops the trailing comma.
                if ((items.Length > 0) && (items[0].Capacity > 0))
                {
                    for (int i = 0; i < Math.Min(100, items.Length); i++)
                    {
                        builder.Append(items[i].Capacity).Append(',');
                    }
                    builder.Length--;
                }
                builder.Append("\"}");
                return builder.ToString();
            }
        }
    }
}
