/*
 * Keeps a process-wide registry of workers keyed by ordinal name and provides the calls that
 * create, find, report on and shut down those workers. The Create methods build a worker of the
 * requested kind only when the name holds no worker of that kind yet, and they do it under a lock
 * on the registry. Enqueue with a delegate sends calls to a Worker<DefaultArgs> created on first
 * use, whose threads invoke the delegate dynamically. Configuration changes and periodic monitor
 * calls go to every registered worker, and an error from one worker is logged so that the rest are
 * still handled.
 */
using System;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Utilities;

namespace Drarorel.Threading
{
    public static class WorkerFactory
    {
        #region Nested Types

        /// <summary>
        /// Carries a delegate and its arguments through a default worker's queue; ToString gives
        /// the JSON-like text that is logged when an item fails.
        /// </summary>
        private struct DefaultArgs
        {
            public DefaultArgs(Delegate method, object[] parameters)
            {
                Method = method;
                Parameters = parameters;
            }

            #region variables

            public readonly Delegate Method;
            public readonly object[] Parameters;

            #endregion

            #region Public methods

            public override string ToString() { return "{\"method\":\"" + Method + "\"}"; }

            #endregion
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Subscribing here means OnChangedConfig reaches every worker added later, with no
        /// registration needed per worker.
        /// </summary>
        static WorkerFactory()
        {
            workers = new SyncTable<string, WorkerModel>(StringComparer.Ordinal);
            ConfigUtil.AddListener(OnChangedConfig);
        }

        #endregion

        #region Variables

        private static readonly SyncTable<string, WorkerModel> workers;
        private static Worker<DefaultArgs> worker;
        private static readonly object syncRoot = new object();

        #endregion

        #region Properties

        internal static SyncTable<string, WorkerModel> Workers { get { return workers; } }

        #endregion

        #region Internal methods

        /// <summary>
        /// Each worker is suspended first so its threads stop taking items, and is then closed.
        /// </summary>
        internal static void Destroy()
        {
            foreach (var w in workers.Values)
            {
                w.Suspend();
                w.Close();
            }
        }

        #endregion

        #region Public methods

        public static WorkerModel Find(string name) { return workers.GetValue(name); }
        internal static void Clean()
        {
            foreach (var w in workers.Values) w.Clean();
        }

        /// <summary>
        /// Reports only activated workers; a worker whose Type is 'multi' adds one entry for each
        /// worker returned by ToWorkers. Entries are named 'Worker.' plus the name and are sorted
        /// ordinally.
        /// </summary>
        public static Collection<UnknownItem> GetState(bool formated)
        {
            var l = new Collection<UnknownItem>(workers.Count);
            foreach (var worker in workers.Values)
            {
                if (!worker.Activated) continue;
                if (StringUtil.IsEquals(worker.Type, "multi", true))
                    foreach (var item in worker.ToWorkers()) l.Add(new UnknownItem("Worker." + item.Name, item.ToString(formated)));
                else l.Add(new UnknownItem("Worker." + worker.Name, worker.ToString(formated)));
            }
            l.Sort((a, b) => { return string.CompareOrdinal(a.Name, b.Name); });
            return l;
        }

        /// <summary>
        /// Returns the existing worker of the same name and TValue when throwIfAlreadyExists is
        /// false. timeoutMilis maps as follows: 0 gives TimeSpan.Zero, which IsTimeout treats as no
        /// timeout; a positive value gives that many milliseconds, so 5000 gives 5 s; any negative
        /// value gives 90 seconds. The worker uses this timeout only when its configured section
        /// has none.
        /// </summary>
        public static Worker<TValue> Create<TValue>(string name
            , Action<TValue> handler
            , int defaultThreads = 1
            , bool uniqueQueue = false
            , bool throwIfAlreadyExists = true
            , int timeoutMilis = -1)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (handler == null) throw new ArgumentNullException("handler");
            Worker<TValue> worker;
            lock (workers)
                if ((worker = workers.GetValue(name) as Worker<TValue>) == null)
                    workers.Add(name, worker = new Worker<TValue>(name, handler, defaultThreads, uniqueQueue,
                        timeoutMilis == 0 ? TimeSpan.Zero : timeoutMilis > 0 ? TimeSpan.FromMilliseconds(timeoutMilis) : TimeSpan.FromSeconds(90.0)));
                else if (throwIfAlreadyExists) throw new ApplicationException(string.Format("Worker '{0}' already exists!", name));
            return worker;
        }

        /// <summary>
        /// Same lookup and timeout mapping as Create, but builds an OrderedWorker; ordersSegments
        /// is passed through unchanged.
        /// </summary>
        public static OrderedWorker<TValue> CreateOrdered<TValue>(string name
            , Action<TValue> handler
            , int defaultThreads = 1
            , int ordersSegments = 0
            , bool throwIfAlreadyExists = true
            , int timeoutMilis = -1)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (handler == null) throw new ArgumentNullException("handler");
            OrderedWorker<TValue> worker;
            lock (workers)
                if ((worker = workers.GetValue(name) as OrderedWorker<TValue>) == null)
                    workers.Add(name, worker = new OrderedWorker<TValue>(name, handler, defaultThreads, ordersSegments,
                        timeoutMilis == 0 ? TimeSpan.Zero : timeoutMilis > 0 ? TimeSpan.FromMilliseconds(timeoutMilis) : TimeSpan.FromSeconds(90.0)));
                else if (throwIfAlreadyExists) throw new ApplicationException(string.Format("Worker '{0}' already exists!", name));
            return worker;
        }

        /// <summary>
        /// Same as Create but builds a MultiWorker, which GetState expands through ToWorkers.
        /// </summary>
        public static MultiWorker<TValue> CreateMulti<TValue>(string name
            , Action<TValue> handler
            , int defaultThreads = 1
            , bool uniqueQueue = false
            , bool throwIfAlreadyExists = true
            , int timeoutMilis = -1)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (handler == null) throw new ArgumentNullException("handler");
            MultiWorker<TValue> worker;
            lock (workers)
                if ((worker = workers.GetValue(name) as MultiWorker<TValue>) == null)
                    workers.Add(name, worker = new MultiWorker<TValue>(name, handler, defaultThreads, uniqueQueue,
                        timeoutMilis == 0 ? TimeSpan.Zero : timeoutMilis > 0 ? TimeSpan.FromMilliseconds(timeoutMilis) : TimeSpan.FromSeconds(90.0)));
                else if (throwIfAlreadyExists) throw new ApplicationException(string.Format("Worker '{0}' already exists!", name));
            return worker;
        }

        /// <summary>
        /// The double-checked lock on syncRoot creates one 'default' worker. Its handler calls
        /// DynamicInvoke with the stored parameters, so an argument mismatch throws inside a worker
        /// thread, where OnProcess logs it.
        /// </summary>
        public static void Enqueue(Delegate method, params object[] parameters)
        {
            if (method == null) throw new ArgumentNullException("method");
            if (worker == null) lock (syncRoot) if (worker == null) worker = Create<DefaultArgs>("default", args => { args.Method.DynamicInvoke(args.Parameters); });
            worker.Enqueue(new DefaultArgs(method, parameters));
        }
        /// <summary>
        /// Queues the call on the worker named by section and creates a Worker&lt;DefaultArgs&gt;
        /// under syncRoot when the registry has none; the new worker uses the same DynamicInvoke
        /// handler as the default worker.
        /// </summary>
        public static void Enqueue(string section, Delegate method, params object[] parameters)
        {
            if (method == null) throw new ArgumentNullException("method");
            WorkerModel w;
            if (!workers.TryGetValue(section, out w)) lock (syncRoot) if ((w = workers[section]) == null) w = Create<DefaultArgs>(section, args => { args.Method.DynamicInvoke(args.Parameters); });
            (w as Worker<DefaultArgs>).Enqueue(new DefaultArgs(method, parameters));
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Each worker rechecks its required thread count; an exception from one worker is logged
        /// and the loop goes on.
        /// </summary>
        private static void OnChangedConfig()
        {
            foreach (var w in workers.Values)
            {
                try { w.OnChanged(); }
                catch (Exception e) { Logger.WriteError(e); }
            }
        }
        /// <summary>
        /// The outer try logs errors from enumerating the registry and the inner one logs errors
        /// from a single worker, so monitoring continues past a worker that fails.
        /// </summary>
        internal static void OnMonitor()
        {
            try
            {
                foreach (var w in workers.Values)
                {
                    try { w.OnMonitor(); }
                    catch (Exception e) { Logger.WriteError(e); }
                }
            }
            catch (Exception e) { Logger.WriteError(e); }
        }

        #endregion
    }
}
