/*
 * Base class for objects recycled through InstanceProvider. Dispose hands the object back instead
 * of destroying it, Reset is the subclass hook that clears its state, and the finalizer removes an
 * instance the provider still tracks.
 */
namespace Drarorel.Runtime
{
    using Drarorel.Diagnostics;
    using Drarorel.Utilities;
    using System;

    public abstract class Poolable : IDisposable, IPoolable
    {
        private PoolableMode mode;

        public abstract void Reset();

        protected Poolable()
        {
            // Finalization is suppressed here, so the finalizer below runs only if the object is
            // later re-registered for finalization.
            GC.SuppressFinalize(this);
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

        public virtual int Capacity
        {
            get
            {
                return 0;
            }
            set
            {
                throw ExceptionUtil.CreateNotImplemented(this);
            }
        }

        ~Poolable()
        {
            // Exceptions are swallowed because an exception escaping a finalizer would terminate
            // the process.
            try
            {
                if (this.mode != PoolableMode.None)
                {
                    InstanceProvider.Remove<Poolable>(this);
                }
            }
            catch
            {
            }
        }

        public virtual void Dispose()
        {
            InstanceProvider.Release<Poolable>(this);
        }

        public virtual void Free()
        {
        }
    }
}
