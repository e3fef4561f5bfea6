/*
 * Records traffic per service method for outgoing calls, responses and call durations. The
 * recording methods update the tables under one shared lock. OnTimer runs at the one-second
 * interval this context reports and calls Recompute, which aggregates the tables into TrafficIn,
 * TrafficOut and RequestDuration. Every method returns early while Enabled is false, and disabling
 * replaces the in and out strings with "disabled".
 */
using System;
using System.Collections.Generic;
using Drarorel.Utilities;
using Drarorel.Context;
using Drarorel.Collections;
using Drarorel.Runtime;

namespace Drarorel.Statistics
{
	#region Traffic
	/// <summary>
	/// Keeps per-method totals of calls and bytes and the last durations, and every second
	/// rebuilds the display strings from them.
	/// </summary>
	public class TrafficStatistics : IContext
	{
		/// <summary>
		/// Each list holds a single element, the running total for that method; the other int
		/// tables below use the same layout.
		/// </summary>
		public SyncTable<String, System.Collections.Generic.List<int>> methodCallCounter = new SyncTable<String, System.Collections.Generic.List<int>>();
		public SyncTable<String, System.Collections.Generic.List<int>> methodCallBytesCounter = new SyncTable<String, System.Collections.Generic.List<int>>();
		public SyncTable<String, System.Collections.Generic.List<int>> methodCallBytesNoZipCounter = new SyncTable<String, System.Collections.Generic.List<int>>();
		/// <summary>
		/// Per method, the most recent durations, at most 100.
		/// </summary>
		public SyncTable<String, System.Collections.Generic.List<TimeSpan>> methodCallDurationCounter = new SyncTable<String, System.Collections.Generic.List<TimeSpan>>();

		public SyncTable<String, System.Collections.Generic.List<int>> methodResponseBytesCounter = new SyncTable<String, System.Collections.Generic.List<int>>();
		public SyncTable<String, System.Collections.Generic.List<int>> methodResponseBytesNoZipCounter = new SyncTable<String, System.Collections.Generic.List<int>>();

		#region IContext Members
		public string Name { get { return "TrafficStatistics"; } }
		public int TimerIntervalMilis { get { return 1000; } }

		private bool enabled;
		/// <summary>
		/// Disabling overwrites the in and out strings at once; RequestDuration keeps its last
		/// value.
		/// </summary>
		internal bool Enabled { get { return this.enabled; } set { this.enabled = value; if(!this.enabled) { trafficIn = "disabled"; trafficOut = "disabled"; } } }
		#endregion

		private object sync = new object();

		public static TrafficStatistics Instance
		{
			get { return InstanceProvider.TryGet<TrafficStatistics>(); }
		}

		private String trafficIn = "--";
		public String TrafficIn { get { return trafficIn; } }

		private String trafficOut = "--";
		public String TrafficOut { get { return trafficOut; } }

		private String requestDuration;
		public String RequestDuration { get { return requestDuration; } }

		public TrafficStatistics()
		{ }

		/// <summary>
		/// A null or empty method is counted under "comet". The first increment creates the
		/// one-element list and later ones add to element 0, so 1200 then 300 bytes leaves [1500].
		/// </summary>
		private static void Increment(String method, SyncTable<String, List<int>> table, int increment)
		{
			if (StringUtil.IsNullOrEmpty(method))
				method = "comet";

			List<int> counter;
			if (!table.TryGetValue(method, out counter))
				table.Add(method, counter = new List<int>());

			if (counter.Count == 0)
				counter.Add(increment);
			else
				counter[0] += increment;
		}

		public void OnTimer()
		{
			if (!this.enabled)
				return;

			Recompute();
		}

		public void MethodCallStart(String method, Int32 bytesLength, Int32 bytesLengthNoZip)
		{
			if (!this.enabled)
				return;

			lock (sync)
			{
				Increment(method, methodCallCounter, 1);
				Increment(method, methodCallBytesCounter, bytesLength);
				Increment(method, methodCallBytesNoZipCounter, bytesLengthNoZip);
			}
		}

		public void MethodCallEnd(String method, TimeSpan duration)
		{
			if (!this.enabled)
				return;

			// Unlike the byte counters, durations without a method name are dropped rather than
			// filed under "comet".
			if (StringUtil.IsNullOrEmpty(method))
				return;

			lock (sync)
			{
				List<TimeSpan> srd;
				if (!methodCallDurationCounter.TryGetValue(method, out srd))
					methodCallDurationCounter.Add(method, srd = new List<TimeSpan>());

				// Only the last 100 durations of a method are kept, so the recompute stays bounded.
				if (srd.Count == 100)
					srd.RemoveAt(0);
				// Appended at the end, so index 0 always holds the oldest kept duration.
				srd.Add(duration);
			}
		}

		public void MethodCallResponse(String method, Boolean zipped, Int32 bytesReceived, Int32 bytesNoZip)
		{
			if (!this.enabled)
				return;

			lock (sync)
			{
				Increment(method, methodResponseBytesCounter, bytesReceived);
				Increment(method, methodResponseBytesNoZipCounter, bytesNoZip);
			}
		}

		private void Recompute()
		{
			if (!this.enabled)
				return;

			lock (sync)
			{
				Int32 received, noZip;

				#region traffic received
				if (methodResponseBytesCounter.Count == 0)
				{
					trafficIn = "--";
				}
				else
				{
					received = Sum(methodResponseBytesCounter.Values);
					noZip = Sum(methodResponseBytesNoZipCounter.Values);
					// The percentage is received bytes over uncompressed bytes, rounded to a whole
					// number: 2048 received of 8192 uncompressed gives 25%.
					trafficIn = NumberUtil.FormatSizeOfBytes(received) + " / " + NumberUtil.FormatSizeOfBytes(noZip) + "=>" + ((1f * received) / noZip * 100f).ToString("#####0") + "%";
				}
				#endregion

				#region traffic sent
				if (methodCallBytesCounter.Count == 0)
				{
					trafficOut = "--";
				}
				else
				{
					var sent = Sum(methodCallBytesCounter.Values);
					var noGzip = Sum(methodCallBytesNoZipCounter.Values);
					trafficOut = NumberUtil.FormatSizeOfBytes(sent) + " / " + NumberUtil.FormatSizeOfBytes(noGzip) + "=>" + ((1f * sent) / noGzip * 100f).ToString("#####0") + "%";
				}
				#endregion

				#region duration
				// The duration string combines the min and max over all kept durations with an
				// average of the per-method averages.
				if (methodCallDurationCounter.Values.Count == 0)
				{
					requestDuration = "--";
				}
				else
				{
					var d_min = Min(methodCallDurationCounter.Values);
					var d_max = Max(methodCallDurationCounter.Values);
					var d_avg = Average(methodCallDurationCounter.Values);
					requestDuration = "min: " + DateTimeUtil.ToString(d_min, false) + " max: " + DateTimeUtil.ToString(d_max, false) + " avg: " + DateTimeUtil.ToString(d_avg, false);
				}
				#endregion
			}
		}

		/// <summary>
		/// Adds up the single totals of every method.
		/// </summary>
		private Int32 Sum(Collection<List<Int32>> values)
		{
			if (CollectionUtil.IsNullOrEmpty(values))
				return 0;

			var ret = 0;
			foreach (var session in values)
				ret += Sum(session);

			return ret;
		}

		private Int32 Sum(List<Int32> values)
		{
			if (CollectionUtil.IsNullOrEmpty(values))
				return 0;

			var ret = 0;
			foreach (var val in values)
				ret += val;

			return ret;
		}

		private TimeSpan Min(Collection<List<TimeSpan>> values)
		{
			if (CollectionUtil.IsNullOrEmpty(values))
				return TimeSpan.MaxValue;

			// Starts at MaxValue so any recorded duration replaces it; a method with no durations
			// contributes MaxValue and never wins.
			TimeSpan min = TimeSpan.MaxValue;
			foreach (var session in values)
			{
				var sessionMin = Min(session);
				if (sessionMin > min)
					continue;
				min = sessionMin;
			}
			return min;
		}

		private TimeSpan Min(List<TimeSpan> values)
		{
			if (CollectionUtil.IsNullOrEmpty(values))
				return TimeSpan.MaxValue;

			var min = TimeSpan.MaxValue;
			foreach (var val in values)
			{
				if (val >= min)
					continue;
				min = val;
			}
			return min;
		}

		private TimeSpan Max(Collection<List<TimeSpan>> values)
		{
			if (CollectionUtil.IsNullOrEmpty(values))
				return TimeSpan.Zero;

			// Starts at Zero, so a method with no durations contributes Zero.
			TimeSpan max = TimeSpan.Zero;
			foreach (var session in values)
			{
				var sessionMax = Max(session);
				if (sessionMax <= max)
					continue;
				max = sessionMax;
			}
			return max;
		}

		private TimeSpan Max(List<TimeSpan> values)
		{
			if (CollectionUtil.IsNullOrEmpty(values))
				return TimeSpan.Zero;

			var max = TimeSpan.Zero;
			foreach (var val in values)
			{
				if (val <= max)
					continue;
				max = val;
			}
			return max;
		}

		/// <summary>
		/// Each method's average weighs equally, however many durations it kept. A with 100 and 300
		/// ms (average 200) and B with 50 ms give (200 + 50) / 2 = 125 ms, not the 150 ms mean of
		/// all three.
		/// </summary>
		private TimeSpan Average(Collection<List<TimeSpan>> values)
		{
			if (CollectionUtil.IsNullOrEmpty(values))
				return TimeSpan.Zero;

			var sum = 0L;
			foreach (var session in values)
				sum += Average(session).Ticks;

			return TimeSpan.FromTicks(sum / values.Count);
		}

		private TimeSpan Average(List<TimeSpan> values)
		{
			if (CollectionUtil.IsNullOrEmpty(values))
				return TimeSpan.Zero;

			var sum = 0l;
			foreach (var val in values)
				sum += val.Ticks;

			// Tick sums are divided with integer division, so any remainder below one tick is
			// dropped.
			return TimeSpan.FromTicks(sum / values.Count);
		}
	}
	#endregion
}
