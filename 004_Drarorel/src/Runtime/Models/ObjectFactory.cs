/*
 * A pool of T instances backed by a ConcurrentStack. Despite the queue-like names, Dequeue hands
 * back the most recently returned object first. A miss falls back to the owning LocatorContext's
 * Create, which counts the build. The IPoolable Mode flags record whether an object is out
 * (Poolable) or waiting (Poolable with Queued).
 */
using System;
using System.Collections.Concurrent;
using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Models
{
    public sealed class ObjectFactory<T> where T : class
    {
        private readonly LocatorContext<T> locator;
        private readonly ConcurrentStack<T> stack;

        public ObjectFactory(LocatorContext<T> settgins) {
            locator = settgins;
            stack = new ConcurrentStack<T>();
        }

        public Int32 Count {
            get { return stack.Count; }
        }


        /// <summary>
        /// Setting Mode to Poolable clears Queued on a reused object and marks a fresh one, which
        /// LocatorContext.Release needs before it will take the object back.
        /// </summary>
        public T Dequeue() {
            T instance;

            if(!stack.TryPop(out instance))
                instance = locator.Create();

            if(instance as IPoolable != null)
                (instance as IPoolable).Mode = PoolableMode.Poolable;

            return instance;
        }


        public void Enqueue(T value) {
            if(value as IPoolable != null)
                (value as IPoolable).Mode = PoolableMode.Poolable | PoolableMode.Queued;

            stack.Push(value);
        }


        /// <summary>
        /// Only clears the flags; the object is not searched for or taken out of the stack.
        /// </summary>
        public void Remove(T value) {
            if(value as IPoolable != null)
                (value as IPoolable).Mode = PoolableMode.None;
        }


        /// <summary>
        /// Lists the capacities of up to 10 waiting objects, largest first, separated by commas.
        /// For example, capacities 64, 512 and 0 give "512,64,0". It returns an empty string when T
        /// is not IPoolable or when the largest capacity is 0. Length-- drops the trailing comma.
        /// </summary>
        public String ToObjectSizes() {
            if(!TypeUtil.IsSubclass(typeof(T), typeof(IPoolable), true))
                return String.Empty;

            var items = stack.ToArray();

            Array.Sort(items, (a, b) => (b as IPoolable).Capacity.CompareTo((a as IPoolable).Capacity));

            using(var builder = InstanceProvider.Get<TextBuilder>()) {
                if(items.Length > 0 && (items[0] as IPoolable).Capacity > 0) {
                    for(Int32 i = 0; i < Math.Min(10, items.Length); i++)
                        builder.Append((items[i] as IPoolable).Capacity).Append(',');

                    builder.Length--;
                }

                return builder.ToString();
            }
        }
    }
}
