using System;
using System.Collections.Generic;

namespace UniRx
{
    /// <summary>
    /// Passes each value it is given on to the observers subscribed at that moment. After
    /// OnCompleted or OnError it drops its observers and passes nothing more.
    /// </summary>
    public class Subject<T> : IObservable<T>, IObserver<T>
    {
        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        private bool isStopped;

        public void OnNext(T value)
        {
            if (isStopped)
            {
                return;
            }
            foreach (var observer in observers.ToArray())
            {
                observer.OnNext(value);
            }
        }

        public void OnError(Exception error)
        {
            if (isStopped)
            {
                return;
            }
            isStopped = true;
            var current = observers.ToArray();
            observers.Clear();
            foreach (var observer in current)
            {
                observer.OnError(error);
            }
        }

        public void OnCompleted()
        {
            if (isStopped)
            {
                return;
            }
            isStopped = true;
            var current = observers.ToArray();
            observers.Clear();
            foreach (var observer in current)
            {
                observer.OnCompleted();
            }
        }

        /// <summary>
        /// Disposing the returned subscription removes the observer. A subject that has already
        /// stopped only tells the new observer it completed.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (isStopped)
            {
                observer.OnCompleted();
                return new BooleanDisposable(true);
            }
            observers.Add(observer);
            return new Subscription(this, observer);
        }

        private sealed class Subscription : IDisposable
        {
            private Subject<T> parent;
            private readonly IObserver<T> observer;

            public Subscription(Subject<T> parent, IObserver<T> observer)
            {
                this.parent = parent;
                this.observer = observer;
            }

            public void Dispose()
            {
                if (parent != null)
                {
                    parent.observers.Remove(observer);
                    parent = null;
                }
            }
        }
    }
}
