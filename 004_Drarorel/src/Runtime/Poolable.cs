/*
 * A base class for pooled objects that stores their Mode flags. Dispose hands the object to
 * InstanceProvider.Release instead of destroying it.
 */
using System;
using Drarorel.Utilities;


namespace Drarorel.Runtime
{
    public abstract class Poolable : IPoolable
    {
        PoolableMode mode;

        public abstract void Reset();

        protected Poolable() {
            // Because finalization is suppressed at construction, the finalizer below runs only if
            // the object is later re-registered for finalization.
            GC.SuppressFinalize(this);
        }

        public PoolableMode Mode {
            get { return mode; }
            set { mode = value; }
        }

        public virtual Int32 Capacity {
            get { return 0; }
            set { throw ExceptionUtil.CreateNotImplemented(this); }
        }


        ~Poolable() {
            // Exceptions are swallowed because one escaping a finalizer would end the process.
            try {
                if(mode != PoolableMode.None)
                    InstanceProvider.Remove<Poolable>(this);
            } catch { }
        }


        public virtual void Dispose() {
            InstanceProvider.Release<Poolable>(this);
        }


        public virtual void Free() {

        }
    }
}
