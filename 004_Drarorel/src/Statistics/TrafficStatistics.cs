/*
 * Collects per-method traffic counters while enabled and, on a one-second timer, turns them into
 * display strings for incoming bytes, outgoing bytes and request durations. Calls, sent bytes and
 * received bytes are kept as running totals per method, and durations as the last hundred values
 * per method. Every update and every recompute runs under one lock object, so the strings always
 * come from a consistent set of counters. Calls without a method name count under "comet" for byte
 * totals but are not recorded for durations.
 */
using System;
using System.Collections.Generic;
using System.Timers;

using Drarorel.Context;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Utilities;
using Drarorel.Runtime;

namespace Drarorel.Statistics {
	public class TrafficStatistics : IContext {
		#region FIELDS
		
		/// <summary>
		/// False by default, so nothing is counted and no strings are computed until Enabled is
		/// set.
		/// </summary>
		private bool enabled;
		private object sync;

		/// <summary>
		/// Each key maps to a running total of its calls or bytes, and to its last durations.
		/// </summary>
		public SyncTable<string, List<int>> methodCallCounter;
		public SyncTable<string, List<int>> methodCallBytesCounter;
		/// <summary>
		/// The "NoZip" tables hold the second byte count passed in, which is the denominator of the
		/// percentage in the display strings.
		/// </summary>
		public SyncTable<string, List<int>> methodCallBytesNoZipCounter;
		public SyncTable<string, List<TimeSpan>> methodCallDurationCounter;
		public SyncTable<string, List<int>> methodResponseBytesCounter;
		public SyncTable<string, List<int>> methodResponseBytesNoZipCounter;
		
		private string trafficIn;
		private string trafficOut;
		/// <summary>
		/// The constructor leaves this null; it becomes "--" or a summary only after the first
		/// recompute.
		/// </summary>
		private string requestDuration;
		
		#endregion

		public TrafficStatistics() {
			sync = new object();
			
			this.methodCallCounter = new SyncTable<string, List<int>>();
			this.methodCallBytesCounter = new SyncTable<string, List<int>>();
			this.methodCallBytesNoZipCounter = new SyncTable<string, List<int>>();
			this.methodCallDurationCounter = new SyncTable<string, List<TimeSpan>>();
			this.methodResponseBytesCounter = new SyncTable<string, List<int>>();
			this.methodResponseBytesNoZipCounter = new SyncTable<string, List<int>>();

			this.trafficIn = "--";
			this.trafficOut = "--";
		}

		/// <summary>
		/// Each list is used as a single slot: the first increment creates element 0 and later ones
		/// add to it. For example, increments of 1, 1 and 1 leave the list as [3].
		/// </summary>
		private static void Increment(string method, SyncTable<string, List<int>> table, int increment) {
			if (StringUtil.IsNullOrEmpty(method)) method = "comet";
			
			List<int> list;
			
			if (!table.TryGetValue(method, out list)) table.Add(method, list = new List<int>());
			
			if (list.Count == 0)
				list.Add(increment);
			else
				list[0] += increment;
		}
		
		#region PROPERTIES

		public string Name {
			get { return "TrafficStatistics"; }
		}
		
		public bool TimerEnabled {
			get { return true; }
		}

		/// <summary>
		/// The timer fires every 1000 ms, which is the rate at which the display strings refresh.
		/// </summary>
		public int TimerIntervalMilis {
			get { return 1000; }
		}
		
		/// <summary>
		/// Disabling shows "disabled"; enabling again keeps that text until the next timer tick
		/// recomputes it.
		/// </summary>
		internal bool Enabled {
			get { return this.enabled; }
			set { 
				this.enabled = value;
				if (!enabled) {
					this.trafficIn = "disabled";
					this.trafficOut = "disabled";
				}
			}
		}
		
		public string TrafficIn
		{
			get { return trafficIn; }
		}
		
		public string TrafficOut
		{
			get { return trafficOut; }
		}
		
		public string RequestDuration
		{
			get { return requestDuration; }
		}

		public static TrafficStatistics Instance
		{
			get { return InstanceProvider.TryGet<TrafficStatistics>(); }
		}

		#endregion
		
		#region METHODS

		public void OnTimer() {
			if (!enabled) return;
			
			Recompute();
		}

		public void MethodCallStart(string method, int bytesLength, int bytesLengthNoZip) {
			if (!enabled) return;
			
			lock(sync) {
				Increment(method, this.methodCallCounter, 1);
				Increment(method, this.methodCallBytesCounter, bytesLength);
				Increment(method, this.methodCallBytesNoZipCounter, bytesLengthNoZip);
			}
		}

		public void MethodCallEnd(string method, TimeSpan duration) {
			if (!enabled) return;
			// Durations without a method name are dropped, unlike the byte counters, which put
			// them under "comet".
			if (StringUtil.IsNullOrEmpty(method)) return;
			
			lock(sync) {
				List<TimeSpan> list;
			
				if (!this.methodCallDurationCounter.TryGetValue(method, out list)) this.methodCallDurationCounter.Add(method, list = new List<TimeSpan>());
				
				// Only the last 100 durations of a method are kept, so the recompute stays bounded.
				if (list.Count == 100)
					list.RemoveAt(0);
				list.Add(duration);
			}
		}

		public void MethodCallResponse(string method, bool zipped, int bytesReceived, int bytesNoZip) {
			if (!enabled) return;
			
			lock(sync) {
				Increment(method, this.methodResponseBytesCounter, bytesReceived);
				Increment(method, this.methodResponseBytesNoZipCounter, bytesNoZip);
			}
		}

		private void Recompute() {
			if (!enabled) return;
			
			lock(sync) {
				if (this.methodResponseBytesCounter.Count == 0) {
					this.trafficIn = "--";
				} else {
					int bytesCount = Sum(this.methodResponseBytesCounter.Values);
					int bytesNoZipCount = Sum(this.methodResponseBytesNoZipCounter.Values);
					
					// The percentage is received bytes over the second count; for example, 300 and
					// 1200 give "25%".
					this.trafficIn = NumberUtil.FormatSizeOfBytes(bytesCount) + 
						" / " + NumberUtil.FormatSizeOfBytes(bytesNoZipCount) + "=>" + (((float)bytesCount / (float)bytesNoZipCount) * 100f).ToString("#####0") + "%";
				}

				if (this.methodCallBytesCounter.Count == 0) {
					this.trafficOut = "--";
				} else {
					int bytesCount = Sum(this.methodCallBytesCounter.Values);
					int bytesNoZipCount = Sum(this.methodCallBytesNoZipCounter.Values);

					this.trafficOut = NumberUtil.FormatSizeOfBytes(bytesCount) + 
						" / " + NumberUtil.FormatSizeOfBytes(bytesNoZipCount) + "=>" + (((float)bytesCount / (float)bytesNoZipCount) * 100f).ToString("#####0") + "%";
				}
				
				// A single unbroken timing over all methods is summarized as the minimum, the
				// maximum and an average of the per-method averages.
				if (this.methodCallDurationCounter.Values.Count == 0) {
					this.requestDuration = "--";
				} else {
					TimeSpan min = Min(this.methodCallDurationCounter.Values);
					TimeSpan max = Max(this.methodCallDurationCounter.Values);
					TimeSpan avg = Average(this.methodCallDurationCounter.Values);
					
					this.requestDuration = "min: " + DateTimeUtil.ToString(min, false) +
						" max: " + DateTimeUtil.ToString(max, false) +
						" avg: "+ DateTimeUtil.ToString(avg, false);
				}
			}
		}

		/// <summary>
		/// Adds up every method's single-slot total, giving one figure for all methods.
		/// </summary>
		private int Sum(ReadOnlyCollection<List<int>> values) {
			if (CollectionUtil.IsNullOrEmpty(values)) return 0;
			
			int sum = 0;
			
			foreach (List<int> call in values) {
				sum += Sum(call);
			}
			
			return sum;
		}
		
		private int Sum(List<int> values) {
			if (CollectionUtil.IsNullOrEmpty(values)) return 0;
			
			int sum = 0;
			
			foreach (int value in values) {
				sum += value;
			}
			
			return sum;
		}

		/// <summary>
		/// An empty list yields TimeSpan.MaxValue, so it never wins the comparison and the result
		/// is MaxValue only when there are no durations at all.
		/// </summary>
		private TimeSpan Min(ReadOnlyCollection<List<TimeSpan>> values) {
			if (CollectionUtil.IsNullOrEmpty(values)) return TimeSpan.MaxValue;
			
			TimeSpan min = TimeSpan.MaxValue;
			
			foreach (List<TimeSpan> call in values) {
				TimeSpan sumMin = Min(call);
				
				if (sumMin >= min) continue;/*********************************>>>*/
				
				min = sumMin;
			}
			
			return min;
		}
		
		private TimeSpan Min(List<TimeSpan> values) {
			if (CollectionUtil.IsNullOrEmpty(values)) return TimeSpan.MaxValue;
			
			TimeSpan min = TimeSpan.MaxValue;
			
			foreach (TimeSpan value in values) {
				if (value >= min) continue;/**************************>>>*/
				
				min = value;
			}
			
			return min;
		}
		
		/// <summary>
		/// Empty lists yield zero, which never exceeds a real duration, so they do not affect the
		/// maximum.
		/// </summary>
		private TimeSpan Max(ReadOnlyCollection<List<TimeSpan>> values) {
			if (CollectionUtil.IsNullOrEmpty(values)) return TimeSpan.Zero;
			
			TimeSpan max = TimeSpan.Zero;
			
			foreach (List<TimeSpan> call in values) {
				TimeSpan sumMax = Max(call);
				
				if (sumMax <= max) continue;/*********************************>>>*/
				
				max = sumMax;
			}
			
			return max;
		}
		
		private TimeSpan Max(List<TimeSpan> values) {
			if (CollectionUtil.IsNullOrEmpty(values)) return TimeSpan.Zero;
			
			TimeSpan max = TimeSpan.Zero;
			
			foreach (TimeSpan value in values) {
				if (value <= max) continue;/**************************>>>*/
				
				max = value;
			}
			
			return max;
		}

		/// <summary>
		/// Each method's average counts equally whatever its number of calls; for example, a method
		/// with 10 ms and 30 ms (average 20 ms) and one with 100 ms give (20 + 100) / 2 = 60 ms.
		/// </summary>
		private TimeSpan Average(ReadOnlyCollection<List<TimeSpan>> values) {
			if (CollectionUtil.IsNullOrEmpty(values)) return TimeSpan.Zero;
			
			long longMean = 0;
			
			foreach (List<TimeSpan> call in values) {
				longMean += Average(call).Ticks;
			}
			
			return TimeSpan.FromTicks(longMean / values.Count);
		}
		
		private TimeSpan Average(List<TimeSpan> values) {
			if (CollectionUtil.IsNullOrEmpty(values)) return TimeSpan.Zero;
			
			long longMean = 0;

			foreach (TimeSpan value in values) {
				longMean += value.Ticks;
			}
			
			// Integer tick division truncates, so the mean is rounded down to the nearest tick.
			return TimeSpan.FromTicks(longMean / values.Count);
		}
		#endregion
	}
}
