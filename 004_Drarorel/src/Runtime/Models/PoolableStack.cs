/*
 * A pool of IPoolable objects of one type that counts how many it created and keeps their Mode
 * flags consistent as they move in and out. Pop returns a waiting object, or builds a new one by
 * reflection from the stored type. Push resets and stores an object that the pool handed out.
 * Remove retires an object by clearing its flag, lowering the total and calling Reset and Free.
 * PoolableUtil supplies the flag tests and edits.
 */
using Drarorel.Collections;
using System;
using System.Collections.Concurrent;
using Drarorel.Diagnostics;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Models
{
    public sealed class PoolableStack : ConcurrentStack<IPoolable>
    {
        /// <summary>
        /// Counts objects created by this stack and not yet removed. Count, from the base stack,
        /// covers only the objects that are waiting.
        /// </summary>
        private Int32 total;
        private readonly Type type;

        public PoolableStack(Type type) {
            this.type = type;
        }

        public Int32 Total {
            get { return total; }
        }


        /// <summary>
        /// Marks and counts a newly built object; a null passes through uncounted.
        /// </summary>
        public IPoolable Create(IPoolable value) {
            if(value != null) {
                value.Mode = PoolableMode.Poolable;

                InterlockedUtil.Increment(ref total);
            }

            return value;
        }


        /// <summary>
        /// Hides the base Push, so a call through a ConcurrentStack&lt;IPoolable&gt; reference
        /// skips these checks. A pool-made object gets Queued, is reset and is stored. Any other
        /// object is retired and false is returned, as it is for null.
        /// </summary>
        public Boolean Push(IPoolable value) {
            if(value == null)
                return false;

            if(PoolableUtil.Has(value, PoolableMode.Poolable)) {
                if(PoolableUtil.Has(value, PoolableMode.Queued))
                    throw new ArgumentException("Reusable '" + value.GetType().Name + "' is already in queue!");

                PoolableUtil.Set(value, PoolableMode.Queued);

                value.Reset();
                base.Push(value);
            } else {
                this.Remove(value);

                return false;
            }

            return true;
        }


        /// <summary>
        /// A stored object is expected to carry Queued, which Push sets, and Pop clears it so the
        /// object counts as handed out. With create false, an empty stack yields null, which Clear
        /// relies on.
        /// </summary>
        public IPoolable Pop(Boolean create = true) {
            IPoolable value;

            if(TryPop(out value)) {
                if(!PoolableUtil.Has(value, PoolableMode.Queued))
                    throw new ArgumentException("Reusable '" + value.GetType().Name + "' is not has flag 'InQueue'!");

                PoolableUtil.Remove(value, PoolableMode.Queued);
            }
            else if(create)
                value = Create(InstanceUtil.Create<IPoolable>(type));

            return value;
        }


        /// <summary>
        /// A waiting object must be popped first, or this throws. Failures in Reset or Free are
        /// logged rather than rethrown, so the flag and total changes above still stand.
        /// </summary>
        public void Remove(IPoolable value)
        {
            if(value == null)
                return;

            if(PoolableUtil.Has(value, PoolableMode.Queued))
                throw new ArgumentException("Reusable '" + value.GetType().Name + "' is already in queue cannot been removed!");

            if(PoolableUtil.Has(value, PoolableMode.Poolable)) {
                PoolableUtil.Remove(value, PoolableMode.Poolable);

                InterlockedUtil.Decrement(ref total);
            }

            try {
                value.Reset();
                value.Free();
            } catch(Exception ex) {
                Logger.WriteError(ex, "Reusable.Remove." + value.GetType().Name);
            }
        }


        /// <summary>
        /// Takes Count once, so objects pushed during the loop are not drained without end. A null
        /// from Pop means another thread emptied the stack first.
        /// </summary>
        public void Clear() {
            var i = Count;

            while(i-- > 0) {
                var value = Pop(false);

                if(value == null)
                    break;

                Remove(value);
            }
        }


        /// <summary>
        /// A JSON-shaped summary with total, available and up to 100 capacities, largest first. The
        /// capacities are left out when the largest is 0.
        /// </summary>
        public override string ToString() {
            var items = ToArray();

            Array.Sort(items, (a, b) => b.Capacity.CompareTo(a.Capacity));

            using(var builder = InstanceProvider.Get<TextBuilder>()) {
                builder.Append("{\"total\":").Append(total).Append(",\"available\":").Append(Count).Append(",\"capacities\":\"");

                if(items.Length > 0 && items[0].Capacity > 0) {
                    for(Int32 i = 0; i < Math.Min(100, items.Length); i++)
                        builder.Append(items[i].Capacity).Append(',');

                    builder.Length--;
                }

                builder.Append("\"}");

                return builder.ToString();
            }
        }
    }

    static class PoolableUtil
    {
        /// <summary>
        /// Every bit of mode must be set. With a combined mode such as Poolable | Queued both bits
        /// are required, and None matches any value.
        /// </summary>
        public static Boolean Has(IPoolable value, PoolableMode mode)
        {
            return (value.Mode & mode) == mode;
        }


        public static void Set(IPoolable value, PoolableMode mode)
        {
            value.Mode |= mode;
        }


        public static void Remove(IPoolable value, PoolableMode mode)
        {
            value.Mode &= ~mode;
        }
    }
}
