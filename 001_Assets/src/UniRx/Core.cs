/*
 * Reactive contracts for UniRx. An observable takes an observer and returns an IDisposable that
 * ends the subscription, and the observer receives OnNext, OnError and OnCompleted. Schedulers,
 * message brokers, reactive properties and presenters are built on these contracts. IObservable
 * and IObserver are declared in UniRx itself, so inside this namespace these names mean these
 * types rather than the System ones.
 */
using System;
using System.Collections.Generic;

namespace UniRx
{
    /// <summary>
    /// A disposable that can also report through IsDisposed whether it has already been disposed.
    /// </summary>
    public interface ICancelable : IDisposable
    {
        bool IsDisposed { get; }
    }

    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }

    public interface IEventPattern<TSender, TEventArgs>
    {
        TSender Sender { get; }

        TEventArgs EventArgs { get; }
    }

    public interface IMessageBroker
    {
        /// <summary>Publish message</summary>
        void Publish<T>(T message);

        /// <summary>Subscribe message</summary>
        IObservable<T> Receive<T>();
    }

    public interface IObservable<T>
    {
        /// <param name="observer">The object that is to receive notifications.</param>
        /// <returns>A reference to an interface that allows observers to stop receiving notifications before the provider has finished sending them.</returns>
        IDisposable Subscribe(IObserver<T> observer);
    }

    public interface IObserver<T>
    {
        void OnCompleted();

        void OnError(Exception error);

        void OnNext(T value);
    }

    public interface IPresenter
    {
        IPresenter Parent { get; }

        void RegisterParent(IPresenter parent);

        void InitializeCore();

        void StartCapturePhase();

        void Awake();
    }

    public interface IProgress<T>
    {
        void Report(T value);
    }

    /// <summary>
    /// The new Value adds a setter and hides the read-only getter, so code that holds only an
    /// IReadOnlyReactiveProperty can read the value but not set it.
    /// </summary>
    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IObservable<T>
    {
        new T Value { get; set; }
    }

    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    /// <summary>
    /// Each Schedule call returns an IDisposable for the action it queued; one overload delays the
    /// action by a TimeSpan measured against Now.
    /// </summary>
    public interface IScheduler
    {
        DateTimeOffset Now { get; }

        IDisposable Schedule(Action action);

        IDisposable Schedule(TimeSpan dueTime, Action action);
    }

    public interface IStructuralComparable
    {
        int CompareTo(object other, System.Collections.IComparer comparer);
    }

    /// <summary>
    /// One value for each of the three IObserver callbacks; OnNext is zero, although IObserver
    /// declares OnCompleted first.
    /// </summary>
    public enum NotificationKind
    {
        OnNext,
        OnError,
        OnCompleted
    }

    internal interface ITuple
    {
        string ToString();
    }
} // namespace UniRx
