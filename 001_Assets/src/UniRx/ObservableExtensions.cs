/*
 * Lets a plain Action subscribe to any IObservable by wrapping it in a private observer that
 * passes each value to the action.
 */
using System;

namespace UniRx
{
    public static class ObservableExtensions
    {
        /// <summary>
        /// Subscribes an action that gets every value; errors are thrown on, completion is ignored.
        /// </summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext));
        }

        private sealed class ActionObserver<T> : IObserver<T>
        {
            private readonly Action<T> onNext;

            public ActionObserver(Action<T> onNext)
            {
                this.onNext = onNext;
            }

            public void OnNext(T value)
            {
                onNext(value);
            }

            public void OnError(Exception error)
            {
                // An error arrives as an exception thrown from OnError into whatever raised it.
                throw error;
            }

            public void OnCompleted()
            {
            }
        }
    }
}
