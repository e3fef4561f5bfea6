/*
 * Runs work on the main thread: enqueue or execute an Action, execute a Func and return its
 * object, or pass an AsyncAction, a delegate that is handed an Action.
 */
using System;

namespace Drarorel.Threading {
    public delegate void AsyncAction(Action a);
    public interface IDispatcher {
        void        MainThreadEnqueue(Action a);
        void        MainThreadExecute(Action a);
        void        MainThreadExecuteWithDelegate(AsyncAction a);
        Object      MainThreadExecute(Func<Object> a);
    }
}
