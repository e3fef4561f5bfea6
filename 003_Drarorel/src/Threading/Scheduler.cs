/*
 * Runs a background thread that, once per interval, asks each registered heap queue for its due
 * items and hands them to a one-thread worker, which calls back into that queue with each item.
 * The constructor starts the thread at once. The thread waits 200 ms, builds its worker, then
 * loops until Dispose sets the stopped flag. The time a pass takes is subtracted from the next
 * sleep, so passes start roughly one interval apart.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Utilities;

namespace Drarorel.Threading
{
	public class Scheduler : IDisposable
	{
		/// <summary>
		/// Converts ticks (100 ns each) to milliseconds, e.g. 1,000,000 ticks × 0.0001 = 100 ms.
		/// </summary>
		private const double MILLISECOND_TICKS = 0.0001;

		internal static TimeSpan DefaultInterval = TimeSpan.FromMilliseconds(100);

		private static volatile Scheduler instance;

		internal static bool DefaultExists
		{
			get
			{
				return instance != null;
			}
		}

		internal static Scheduler Default
		{
			get
			{
				// Built lazily through InstanceUtil.Create on first access; the private
				// constructor gives it the name "default" and DefaultInterval.
				return instance ?? InstanceUtil.Create(ref instance);
			}
		}

		private readonly string name;

		private readonly List<IHeapQueue> queues;
		private Worker<EntryArgs> worker;
		private Thread thread;
		private TimeSpan interval;
		private bool stopped;

		private Scheduler()
			: this("default", DefaultInterval)
		{
		}

		public Scheduler(string name, TimeSpan interval)
		{
			if (StringUtil.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			if (interval < TimeSpan.Zero)
			{
				throw new ArgumentOutOfRangeException("interval");
			}

			this.name = name;
			this.interval = interval;
			this.queues = new List<IHeapQueue>(10);
			this.thread = new Thread(OnProcess) { Name = "Scheduler." + this.name, IsBackground = true };
			this.thread.Start();
		}

		public string Name { get { return this.name; } }

		#region IDisposable 멤버

		public void Dispose()
		{
			stopped = true;
			queues.Clear();

			if (thread == null)
			{
				return;
			}

			// Allows one interval plus DateTimeUtil.TS_MILLISECONDS_050 for the loop to see the
			// stopped flag and exit before the thread is aborted.
			if (!thread.Join(interval.Add(DateTimeUtil.TS_MILLISECONDS_050)))
			{
				thread.Abort();
			}

			thread = null;
		}

		#endregion

		internal Collection<UnknownItem> GetState(bool formated)
		{
			Collection<UnknownItem> list = new Collection<UnknownItem>(this.queues.Count);

			foreach (IHeapQueue item in this.queues)
			{
				list.Add(new UnknownItem("Queue." + item.Name, item));
			}
			list.Sort(UnknownItem.CompareName);

			return list;
		}

		public void Register(IHeapQueue queue)
		{
			lock (this.queues)
				this.queues.Add(queue);
		}

		private void OnProcess()
		{
			Thread.Sleep(TimeSpan.FromMilliseconds(200));

			List<object> values = new List<object>(10);

			// The default scheduler's worker is named "scheduler" and any other is "scheduler."
			// plus its name; with one thread, items are handled one at a time.
			this.worker = WorkerFactory.Create<EntryArgs>(StringUtil.IsEquals(this.name, "default") ? "scheduler" : ("scheduler." + this.name), delegate(EntryArgs args)
			{
				args.Queue.Call(args.Entry);
			}, 1, false, true, -1);

			while (!this.stopped)
			{
				try
				{
					TimeSpan duration = TimeSpan.Zero;

					while (!stopped)
					{
						// Example: with a 100 ms interval and a 30 ms last pass, (1,000,000 −
						// 300,000) × 0.0001 = 70 ms; a pass longer than the interval gives 0.
						Thread.Sleep((int)Math.Max(0.0, (this.interval.Ticks - duration.Ticks) * MILLISECOND_TICKS));
						if (this.stopped)
							break;

						DateTime now = DateTime.UtcNow;

						for (int i = 0; i < this.queues.Count; i++)
						{
							IHeapQueue queue = this.queues[i];

							queue.OnProcess(ref values);
							if (values.Count > 0)
							{
								foreach (object e in values)
									this.worker.Enqueue(new EntryArgs(queue, e));
								values.Clear();
							}
						}
						duration = DateTimeUtil.ToDuration(now);
					}
				}
				catch (ThreadAbortException)
				{
					break;
				}
				catch (ThreadInterruptedException)
				{
					break;
				}
				catch (Exception ex)
				{
					// Other errors are logged, and the outer loop restarts the inner one with the
					// duration reset to zero.
					Logger.WriteError(ex, null, null, null, LogOutputFlags.None);
				}
			}
		}
	}
}
