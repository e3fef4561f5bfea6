/*
 * Holds one registration's recipe and lifetime policy and hands out instances according to its
 * mode: a fresh object per request, one lazily created singleton, or objects drawn from and
 * returned to an ObjectFactory pool. InstanceOf must run before instances are requested. It
 * records the implementation type used by reflection-based creation, and in Pooling mode it
 * creates the pool. Every object actually built goes through Create, which raises the counter that
 * GetState reports as total.
 */
using Drarorel.Collections;
using System;
using System.Collections.Concurrent;
using Drarorel.Runtime.Instances;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Models
{
    public class LocatorContext<T> : Component where T : class
    {
        protected LocatorMode mode;
        protected Func<T> creator;
        protected Action<T> resetter;
        protected Type instanceOf;
        protected T singleton;
        protected ObjectFactory<T> poolFactory;
        /// <summary>
        /// The number of objects built by Create. Remove lowers it for objects still flagged
        /// Poolable.
        /// </summary>
        protected Int32 counter;

        public LocatorContext(LocatorMode mode, Func<T> creator, Action<T> resetter) {
            this.mode = mode;
            this.creator = creator;
            this.resetter = resetter;
        }

        public LocatorMode Mode {
            get { return mode; }
            internal set { mode = value; }
        }

        public Func<T> CreatorHandler {
            get { return creator; }
            internal set { creator = value; }
        }

        public Action<T> ResetterHandler {
            get { return resetter; }
            internal set { resetter = value; }
        }

        public Type InstanceOfType {
            get { return instanceOf; }
        }

        public ObjectFactory<T> PoolFactory {
            get { return poolFactory; }
        }

        public Int32 Counter {
            get { return counter; }
        }


        /// <summary>
        /// Returns this so calls chain after the constructor. Calling it again in Pooling mode
        /// replaces the pool with an empty one.
        /// </summary>
        public LocatorContext<T> InstanceOf<TInstance>() where TInstance : class, T {
            instanceOf = typeof(TInstance);

            switch(mode) {
                case LocatorMode.Default:
                    break;
                case LocatorMode.Singleton:
                    break;
                case LocatorMode.Pooling:
                    poolFactory = new ObjectFactory<T>(this);
                    break;
            }



            return this;
        }


        /// <summary>
        /// Default mode builds an object every time, and Pooling mode pops a pooled object or
        /// builds one. A mode outside these three throws NotSupportedException.
        /// </summary>
        public virtual T CreateInstance() {
            switch(mode) {
                case LocatorMode.Default:
                    return Create();

                case LocatorMode.Singleton:
                    // Double-checked creation: the unlocked test skips the lock once the singleton
                    // exists, and the ?? inside the lock stops two racing threads from building it
                    // twice. instanceOf is then overwritten with the object's actual runtime type.
                    if(singleton == null) {
                        lock(this)
                            singleton = singleton ?? Create();

                        instanceOf = singleton.GetType();
                    }

                    return singleton;

                case LocatorMode.Pooling:
                    return poolFactory.Dequeue();

                default:
                    throw new NotSupportedException();
            }
        }


        public override Object GetInstance() {
            return CreateInstance();
        }


        /// <summary>
        /// Only a singleton can lack an instance; the other modes can always produce one on demand.
        /// </summary>
        public override Boolean HasInstance() {
            switch(mode) {
                case LocatorMode.Singleton:
                    return singleton != null;
            }

            return true;
        }


        /// <summary>
        /// Raises counter on every build, including each pool miss. For example, three Dequeue
        /// calls on an empty pool with no releases in between leave total at 3.
        /// </summary>
        internal T Create() {
            InterlockedUtil.Increment(ref counter);

            // A supplied creator wins. Otherwise InstanceUtil builds instanceOf, which is null if
            // InstanceOf was never called.
            return (creator == null) ? InstanceUtil.Create<T>(instanceOf) : creator();
        }


        /// <summary>
        /// A null value is ignored. Singleton mode has no case here, so the shared object stays
        /// alive. In Pooling mode, values that are not IPoolable are left untouched.
        /// </summary>
        public override void Release(Object value) {
            if(value == null)
                return;

            switch(mode) {
                case LocatorMode.Default:
                    // Default-mode objects are not reused, so releasing one ends its life. A
                    // poolable gets Free, otherwise a disposable gets Dispose, and any other
                    // object gets neither.
                    if(value as IPoolable != null)
                        (value as IPoolable).Free();
                    else if(value as IDisposable != null)
                        (value as IDisposable).Dispose();
                    break;

                case LocatorMode.Pooling:
                    var v = value as IPoolable;

                    if(v != null) {
                        // Objects handed out by Dequeue carry the Poolable flag, and releasing the
                        // same object twice is caught by the Queued check. A flagged object is
                        // reset, using the registered resetter when there is one, and pushed back.
                        // An object without the Poolable flag goes to Remove instead, because the
                        // None test is true for any mode.
                        if(PoolableUtil.Has(v, PoolableMode.Poolable)) {
                            if(PoolableUtil.Has(v, PoolableMode.Queued))
                                throw new ArgumentException("Reusable '" + value.GetType().Name + "' is already in queue!");

                            if(resetter != null)
                                resetter((T)value);
                            else
                                v.Reset();

                            poolFactory.Enqueue((T)value);
                        } else if(PoolableUtil.Has(v, PoolableMode.None))
                            Remove(v);
                    }
                    break;
            }
        }


        /// <summary>
        /// Lowers counter only for objects still flagged Poolable, so objects this pool did not
        /// build do not reduce total. It then calls Free and leaves the object's flags unchanged.
        /// </summary>
        public override void Remove(Object value) {
            if(value as IPoolable != null) {
                var valuePoolMode = (value as IPoolable);

                if(PoolableUtil.Has(valuePoolMode, PoolableMode.Poolable))
                    InterlockedUtil.Decrement(ref counter);


                valuePoolMode.Free();
            }
        }


        public override CustomTable GetState() {
            // available is the number of waiting pooled objects in Pooling mode, the build count
            // in Singleton mode and 0 in Default mode. capacities stays null when there is no
            // pool.
            return new CustomTable
            {
                {  "mode", mode.ToString() },
                {  "creator", creator != null },
                {  "resetter", resetter != null },
                {  "instanceOf", (instanceOf == null) ? null :  instanceOf.Name },
                {  "total", counter},
                {  "available", (poolFactory == null) ? ((mode == LocatorMode.Singleton) ? counter : 0) : poolFactory.Count},
			    {  "capacities", (poolFactory == null) ? null :  poolFactory.ToObjectSizes() }
            };
        }
    }
}
