/*
 * A disposable whose only effect is setting IsDisposed to true; later Dispose calls change
 * nothing. The internal constructor lets code in this assembly create one that starts out
 * disposed.
 */
using System;

namespace UniRx
{
    public class BooleanDisposable : IDisposable, ICancelable
    {
        public bool IsDisposed { get; private set; }

        public BooleanDisposable()
        {
        }

        internal BooleanDisposable(bool isDisposed)
        {
            this.IsDisposed = isDisposed;
        }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                this.IsDisposed = true;
            }
        }
    }
}
