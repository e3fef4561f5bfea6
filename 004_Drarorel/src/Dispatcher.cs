using System;
using System.Collections.Generic;
using System.Threading;
using Drarorel.Threading;

namespace Drarorel
{
    /// <summary>
    /// Runs work on the main thread: the thread that created the dispatcher and calls Dispatch
    /// (once per frame). Work from the main thread itself runs at once; work from another thread is
    /// queued, and the Execute forms wait until the main thread has run it. The static methods go
    /// through the running application's dispatcher.
    /// </summary>
    public class Dispatcher : IDispatcher
    {
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly int mainThreadId;

        public Dispatcher()
        {
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        public bool IsMainThread
        {
            get { return Thread.CurrentThread.ManagedThreadId == mainThreadId; }
        }

        /// <summary>
        /// Runs everything queued so far, in order. A failing action is logged and the rest still
        /// run.
        /// </summary>
        public void Dispatch()
        {
            while (true)
            {
                Action action;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        return;
                    }

                    action = queue.Dequeue();
                }

                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Diagnostics.Logger.WriteError(ex, "Dispatcher.Dispatch");
                }
            }
        }

        public static void MainThreadEnqueue(Action a)
        {
            Current.MainThreadEnqueue(a);
        }

        public static void MainThreadExecute(Action a)
        {
            Current.MainThreadExecute(a);
        }

        public static object MainThreadExecute(Func<object> a)
        {
            return Current.MainThreadExecute(a);
        }

        private static IDispatcher Current
        {
            get
            {
                IDispatcher dispatcher = ApplicationManager.Main == null ? null : ApplicationManager.Main.Dispatcher;
                if (dispatcher == null)
                {
                    throw new InvalidOperationException("No main thread dispatcher registered!");
                }

                return dispatcher;
            }
        }

        void IDispatcher.MainThreadEnqueue(Action a)
        {
            lock (queue)
            {
                queue.Enqueue(a);
            }
        }

        void IDispatcher.MainThreadExecute(Action a)
        {
            ExecuteWithDelegate(done =>
            {
                a();
                done();
            });
        }

        object IDispatcher.MainThreadExecute(Func<object> a)
        {
            object result = null;
            ((IDispatcher)this).MainThreadExecute(delegate { result = a(); });
            return result;
        }

        void IDispatcher.MainThreadExecuteWithDelegate(AsyncAction a)
        {
            ExecuteWithDelegate(a);
        }

        /// <summary>
        /// Starts a on the main thread and returns once a has called the completion it is given.
        /// An exception thrown on the main thread is rethrown to the waiting caller.
        /// </summary>
        private void ExecuteWithDelegate(AsyncAction a)
        {
            if (IsMainThread)
            {
                a(delegate { });
                return;
            }

            // The event is left to the collector: the main thread may still set it after the
            // caller has stopped waiting.
            Exception error = null;
            ManualResetEvent finished = new ManualResetEvent(false);
            lock (queue)
            {
                queue.Enqueue(delegate
                {
                    try
                    {
                        a(delegate { finished.Set(); });
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        finished.Set();
                    }
                });
            }

            finished.WaitOne();

            if (error != null)
            {
                throw new ApplicationException("Error executing on the main thread!", error);
            }
        }
    }
}
