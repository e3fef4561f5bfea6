/*
 * Holds values in a concurrent queue and runs a handler on them from the worker threads that the
 * WorkerModel base manages. Enqueue starts the threads on first use, optionally refuses values
 * already pending, stamps each entry with its enqueue time and releases the semaphore once. Each
 * thread in OnProcess waits on that semaphore, dequeues one entry, records how long it waited and
 * runs the handler. A thread closes itself when it is stopped, aborted or interrupted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Drarorel.Diagnostics;
using Drarorel.Utilities;

namespace Drarorel.Threading
{
	/// <summary>
	/// Simple worker that processes queued values on its worker threads.
	/// </summary>
	/// <typeparam name="TValue"></typeparam>
	public sealed class Worker<TValue> : WorkerModel
	{
		internal class Entry : IEquatable<Entry>
		{
			/// <summary>
			/// Enqueue time in UTC ticks; it is zero only for the parameterless constructor, which
			/// is what IsEmpty reports.
			/// </summary>
			private readonly long ticks;
			public readonly TValue Value;

			public Entry()
			{
			}

			public Entry(TValue value)
			{
				this.ticks = DateTime.UtcNow.Ticks;
				this.Value = value;
			}

			public long DurationTicks { get { return DateTime.UtcNow.Ticks - this.ticks; } }
			public bool IsEmpty { get { return this.ticks == 0; } }

			public override bool Equals(object obj)
			{
				return obj != null && Equals((Entry)obj);
			}
			public bool Equals(Entry other)
			{
				return this.Value.Equals(other.Value);
			}
			public override int GetHashCode()
			{
				return object.ReferenceEquals(this.Value, null) ? base.GetHashCode() : this.Value.GetHashCode();
			}

			public override string ToString()
			{
				return object.ReferenceEquals(this.Value, null) ? "null" : this.Value.ToString();
			}
		}

		private readonly Action<TValue> handler;

		private readonly ConcurrentQueue<Entry> queue;
		private readonly HashSet<TValue> queueUnique;

		internal Worker(string name, Action<TValue> handler, int defaultThreads, bool unique, TimeSpan timeout)
			: base(name, defaultThreads, timeout, true)
		{
			if ((this.handler = handler) == null)
			{
				throw new ArgumentNullException("handler");
			}

			this.queue = new ConcurrentQueue<Entry>();
			// When present, this set holds the values currently waiting, so a value already queued
			// is refused; OnProcess removes each value as it dequeues it.
			this.queueUnique = unique ? new HashSet<TValue>() : null;

			CacheUtil.Add("__app_worker_" + this.name, this.queue);
		}

		public override string Type
		{
			get
			{
				return "simple";
			}
		}

		public override int QueueCount
		{
			get
			{
				return this.queue.Count;
			}
		}

		public bool Enqueue(TValue value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			if (!this.activated)
			{
				lock (this.syncThreads)
				{
					if (!this.activated)
					{
						// Double-checked under syncThreads so that, of several racing first
						// enqueues, only one sets the thread count.
						this.SetThreads(this.RequireThreads);
					}
				}
			}

			if (this.queueUnique != null)
			{
				lock (this.queueUnique)
				{
					if (!this.queueUnique.Add(value))
					{
						return false;
					}
				}
			}

			this.queue.Enqueue(new Entry(value));
			this.queuePeak = Math.Max(this.queuePeak, this.queue.Count);

			if (!this.suspend)
			{
				// One release per queued entry lets one waiting thread take one entry; while
				// suspended, no release is made.
				this.semaphore.Release();
			}

			return true;
		}

		internal Entry[] ToQueueList(bool clear = false)
		{
			if (clear)
			{
				// With clear, TryDequeue drains the queue and returns what it held; without it, a
				// snapshot copy is returned and the queue is kept.
				List<Entry> results = new List<Entry>(this.queue.Count);
				Entry item;

				while (this.queue.TryDequeue(out item))
				{
					results.Add(item);
				}
				return results.ToArray();
			}
			return this.queue.ToArray();
		}

		protected override void OnProcess(object state)
		{
			WorkerModel.WorkerThread item = state as WorkerModel.WorkerThread;
			string act = "worker." + this.name;

			// Starts empty so the error log writes an empty string until a value has been
			// dequeued; after that it names the last value taken.
			Entry entry = new Entry();
			bool stopped = false;

			while (!stopped && !item.Stopped)
			{
				try
				{
					while (!item.Stopped)
					{
						this.semaphore.Wait();
						// When suspended or when another thread took the entry, the thread goes
						// back to waiting.
						if (this.suspend)
							continue;
						if (!this.queue.TryDequeue(out entry))
							continue;

						if (this.queueUnique != null)
						{
							lock (this.queueUnique)
							{
								// Removed before the handler runs, so the same value can be queued
								// again while it is still being handled.
								this.queueUnique.Remove(entry.Value);
							}
						}

						InterlockedUtil.Add(ref this.queueTicks, entry.DurationTicks);
						InterlockedUtil.Increment(ref this.counter);
						// StartTime holds a real time only while the handler runs and is reset to
						// DateTime.MinValue afterwards.
						item.StartTime = DateTime.UtcNow;
						this.handler.Invoke(entry.Value);
						PerfCounter.Increment("worker", name, item.StartTime);
						item.StartTime = DateTime.MinValue;
					}
				}
				catch (ThreadAbortException)
				{
					stopped = true;
				}
				catch (ThreadInterruptedException)
				{
					stopped = true;
				}
				catch (Exception ex)
				{
					// entry.ToString calls the value's ToString, which can itself throw; that
					// second error is logged along with the first exception's text.
					try
					{
						if (ex is ObjectDisposedException)
						{
							Logger.WriteTrace(ex, act, !entry.IsEmpty ? entry.ToString() : string.Empty, null, LogOutputFlags.None);
						}
						else
						{
							Logger.WriteError(ex, act, !entry.IsEmpty ? entry.ToString() : string.Empty, null, LogOutputFlags.None);
						}
					}
					catch (Exception ex2)
					{
						Logger.WriteError(ex2, act, "ToString() error!\r\n" + ex, null, LogOutputFlags.None);
					}
				}
				finally
				{
					// The thread is closed only when the loop is about to end; any other exception
					// returns the thread to its wait loop.
					if (stopped || item.Stopped)
					{
						try
						{
							item.Close(TimeSpan.Zero);
							this.CloseThread(item);
						}
						catch
						{
						}
					}
				}
			}
		}
	}
}
