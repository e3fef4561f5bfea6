/*
 * Dispatcher contract that queues or runs actions on a main thread; AsyncAction wraps an Action
 * for MainThreadExecuteWithDelegate.
 */
using System;

namespace Drarorel.Threading
{
    public delegate void AsyncAction(Action a);

    public interface IDispatcher
    {
        void MainThreadEnqueue(Action a);
        void MainThreadExecute(Action a);
        void MainThreadExecuteWithDelegate(AsyncAction a);
        object MainThreadExecute(Func<object> a);
    }
}
