/*
 * Keeps a process-wide table of named workers and builds simple, ordered and multi workers on
 * request, handing back an existing one of the same type when allowed. It also runs loose
 * delegates: one overload uses a shared worker named "default", and the sectioned overload creates
 * an ordered worker per section on demand. Destroy, Clean, GetState, the config listener and the
 * monitor each loop over every registered worker. The static constructor hooks configuration
 * changes to OnChangedConfig.
 */
using System;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Utilities;

namespace Drarorel.Threading
{
	/// <summary>
	/// WorkerFactory class.
	/// </summary>
	public static class WorkerFactory
	{
		/// <summary>
		/// Carries a delegate and its arguments through a worker to OnDefaultWorker; ToString gives
		/// the method name as a small JSON object for logs.
		/// </summary>
		private struct DefaultArgs
		{
			public readonly Delegate Method;
			public readonly object[] Parameters;

			public DefaultArgs(Delegate method, object[] parameters)
			{
				this.Method = method;
				this.Parameters = parameters;
			}

			public override string ToString()
			{
				return "{\"method\":\"" + this.Method.Method.Name + "\"}";
			}
		}

		private static readonly object syncRoot = new object();
		private static readonly SyncTable<string, WorkerModel> workers;

		private static Worker<DefaultArgs> worker;
		private static int defaulWorkerHash;

		static WorkerFactory()
		{
			// Names are compared ordinally, so case matters.
			workers = new SyncTable<string, WorkerModel>(StringComparer.Ordinal);
			ConfigUtil.AddListener(OnChangedConfig, false);
		}

		public static SyncTable<string, WorkerModel> Workers
		{
			get
			{
				return workers;
			}
		}



		internal static void Destroy()
		{
			foreach (WorkerModel item in WorkerFactory.workers.Values)
			{
				// Each worker is suspended before it is closed.
				item.Suspend();
				item.Close();
			}
		}

		public static WorkerModel Find(string name)
		{
			return workers.GetValue(name);
		}

		internal static void Clean()
		{
			foreach (WorkerModel item in WorkerFactory.workers.Values)
			{
				item.Clean();
			}
		}

		public static Collection<UnknownItem> GetState(bool formated)
		{
			Collection<UnknownItem> list = new Collection<UnknownItem>(workers.Count);

			foreach (WorkerModel item in WorkerFactory.workers.Values)
			{
				// Only activated workers are listed, and a "multi" worker is listed as its
				// sub-workers, each under its own name.
				if (!item.Activated)
					continue;

				if (StringUtil.IsEquals(item.Type, "multi"))
				{
					foreach (WorkerModel sub in item.ToWorkers())
					{
						list.Add(new UnknownItem("Worker." + sub.Name, sub.ToString(formated)));
					}
				}
				else
				{
					list.Add(new UnknownItem("Worker." + item.Name, item.ToString(formated)));
				}
			}
			list.Sort(delegate(UnknownItem a, UnknownItem b) { return string.CompareOrdinal(a.Name, b.Name); });

			return list;
		}

		public static Worker<TValue> Create<TValue>(string name, Action<TValue> handler, int defaultThreads = 1, bool uniqueQueue = false, bool throwIfAlreadyExists = true, int timeoutMilis = -1)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			if (handler == null)
			{
				throw new ArgumentNullException("handler");
			}
			Worker<TValue> result;

			lock (workers)
			{
				// The lookup casts to Worker<TValue>, so a missing name, or a worker of another
				// kind or value type, yields null and a new worker is built and added under that
				// name.
				if ((result = workers.GetValue(name) as Worker<TValue>) == null)
				{
					// Timeout: 0 stays TimeSpan.Zero, any negative value (the default −1) becomes
					// 90 seconds, and a positive value counts milliseconds, e.g. 2500 gives 2.5 s.
					result = new Worker<TValue>(name, handler, defaultThreads, uniqueQueue, timeoutMilis == 0 ? TimeSpan.Zero : (timeoutMilis <= 0 ? TimeSpan.FromSeconds(90.0) : TimeSpan.FromMilliseconds(timeoutMilis)));
					workers.Add(name, result);
				}
				else if (throwIfAlreadyExists)
				{
					// When throwIfAlreadyExists is false, the existing worker is returned instead.
					throw new ApplicationException(string.Format("Worker '{0}' already exists!", name));
				}
			}

			return result;
		}

		public static OrderedWorker<TValue> CreateOrdered<TValue>(string name, Action<TValue> handler, int defaultThreads = 1, int ordersSegments = 0, bool throwIfAlreadyExists = true, int timeoutMilis = -1)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			if (handler == null)
			{
				throw new ArgumentNullException("handler");
			}
			OrderedWorker<TValue> result;

			lock (workers)
			{
				if ((result = workers.GetValue(name) as OrderedWorker<TValue>) == null)
				{
					// Uses the same lookup and timeout rules as Create, and passes ordersSegments
					// through to the ordered worker.
					result = new OrderedWorker<TValue>(name, handler, defaultThreads, ordersSegments, timeoutMilis == 0 ? TimeSpan.Zero : (timeoutMilis <= 0 ? TimeSpan.FromSeconds(90.0) : TimeSpan.FromMilliseconds(timeoutMilis)));
					workers.Add(name, result);
				}
				else if (throwIfAlreadyExists)
				{
					throw new ApplicationException(string.Format("Worker '{0}' already exists!", name));
				}
			}

			return result;
		}

		public static MultiWorker<TValue> CreateMulti<TValue>(string name, Action<TValue> handler, int defaultThreads = 1, bool uniqueQueue = false, bool throwIfAlreadyExists = true, int timeoutMilis = -1)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			if (handler == null)
			{
				throw new ArgumentNullException("handler");
			}
			MultiWorker<TValue> result;

			lock (workers)
			{
				if ((result = workers.GetValue(name) as MultiWorker<TValue>) == null)
				{
					// Uses the same lookup and timeout rules as Create, but builds a MultiWorker.
					result = new MultiWorker<TValue>(name, handler, defaultThreads, uniqueQueue, timeoutMilis == 0 ? TimeSpan.Zero : (timeoutMilis <= 0 ? TimeSpan.FromSeconds(90.0) : TimeSpan.FromMilliseconds(timeoutMilis)));
					workers.Add(name, result);
				}
				else if (throwIfAlreadyExists)
				{
					throw new ApplicationException(string.Format("Worker '{0}' already exists!", name));
				}
			}

			return result;
		}

		public static void Enqueue(Delegate method, params object[] parameters)
		{
			if (method == null)
				throw new ArgumentNullException("method");

			if (worker == null)
			{
				lock (syncRoot)
				{
					// Created once under syncRoot, with Create's default of one thread and no
					// uniqueness check.
					worker = worker ?? Create<DefaultArgs>("default", OnDefaultWorker);
				}
			}

			worker.Enqueue(new DefaultArgs(method, parameters));
		}

		public static void Enqueue(string section, Delegate method, params object[] parameters)
		{
			if (method == null)
				throw new ArgumentNullException("method");

			WorkerModel worker;

			if (!workers.TryGetValue(section, out worker))
			{
				lock (syncRoot)
				{
					// workers[section] is read again under syncRoot before an ordered worker is
					// created for the section; each call then uses a fresh value of the shared
					// defaulWorkerHash counter as its key.
					worker = workers[section] ?? (CreateOrdered<DefaultArgs>(section, OnDefaultWorker));
				}
			}
			(worker as OrderedWorker<DefaultArgs>).Enqueue(InterlockedUtil.Increment(ref defaulWorkerHash), new DefaultArgs(method, parameters), false);
		}


		private static void OnDefaultWorker(DefaultArgs args)
		{
			// DynamicInvoke passes the stored parameters to the delegate; any exception it raises
			// reaches the worker thread, which logs it.
			args.Method.DynamicInvoke(args.Parameters);
		}

		private static void OnChangedConfig()
		{
			foreach (WorkerModel item in workers.Values)
			{
				// Each worker's failure is logged on its own, so the remaining workers still
				// receive the change.
				try
				{
					item.OnChanged();
				}
				catch (Exception ex)
				{
					Logger.WriteError(ex, null, null, null, LogOutputFlags.None);
				}
			}
		}

		internal static void OnMonitor()
		{
			// The outer catch covers failures while enumerating the table itself.
			try
			{
				foreach (WorkerModel item in workers.Values)
				{
					try
					{
						item.OnMonitor();
					}
					catch (Exception ex)
					{
						Logger.WriteError(ex, null, null, null, LogOutputFlags.None);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteError(ex, null, null, null, LogOutputFlags.None);
			}
		}
	}
}
