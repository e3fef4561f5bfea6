using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Pool.Utils.Time;
using Drarorel.ClientSDK.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.Utils
{
	/// <summary>
	/// Shows the time left until an end time (Unix seconds) in a Text, once a second, and calls
	/// TimerEndedCallback when it reaches zero.
	/// </summary>
	public class CountDownTimer
	{
		private static readonly TimeUnit[] units = { TimeUnit.Days, TimeUnit.Hours, TimeUnit.Minutes, TimeUnit.Seconds };
		private static readonly long[] unitSeconds = { 86400, 3600, 60, 1 };
		private static readonly string[] abbreviations = { "d", "h", "m", "s" };

		public Action TimerEndedCallback;

		private readonly long endTime;
		private readonly Text text;
		private readonly int maxParts;
		private readonly TimeMode mode;
		private readonly TimeUnit largestUnit;
		private readonly TimeUnit smallestUnit;
		private Coroutine coroutine;

		/// <summary>
		/// Shows at most maxParts units between largestUnit (None: no limit) and smallestUnit.
		/// </summary>
		public CountDownTimer(long endTime, Text text, int maxParts, TimeMode mode, TimeUnit largestUnit, TimeUnit smallestUnit)
		{
			this.endTime = endTime;
			this.text = text;
			this.maxParts = maxParts;
			this.mode = mode;
			this.largestUnit = largestUnit == TimeUnit.None ? TimeUnit.Days : largestUnit;
			this.smallestUnit = smallestUnit;
		}

		public void Start()
		{
			Destroy();
			coroutine = CoroutineManager.Instance.RunCoroutine(Run());
		}

		/// <summary>
		/// Stops the countdown; the callback is not called.
		/// </summary>
		public void Destroy()
		{
			CoroutineManager.Instance.KillCoroutine(coroutine);
			coroutine = null;
		}

		private IEnumerator Run()
		{
			long left;
			do
			{
				left = Math.Max(0, endTime - Facebook.Unity.Utilities.TotalSeconds(DateTime.UtcNow));
				text.text = Format(left);
				// A tick passes before the callback too, so a timer started after its end time calls back on the
				// next tick and not inside Start (a callback that starts the next timer would recurse).
				yield return new WaitForSeconds(1f);
			} while (left > 0);

			coroutine = null;
			if (TimerEndedCallback != null)
			{
				TimerEndedCallback();
			}
		}

		/// <summary>
		/// Numeral gives every unit in range as two digits ("05:03:09"); Abbreviation starts at the
		/// first unit that is not zero ("2d 5h 3m"). The largest unit takes all above it.
		/// </summary>
		public string Format(long seconds)
		{
			var parts = new List<string>();
			for (int i = 0; i < units.Length && parts.Count < maxParts; i++)
			{
				if (units[i] > largestUnit || units[i] < smallestUnit)
				{
					continue;
				}
				long value = seconds / unitSeconds[i];
				seconds -= value * unitSeconds[i];
				if (mode == TimeMode.Numeral)
				{
					parts.Add(value.ToString("D2"));
				}
				else if (value > 0 || parts.Count > 0 || units[i] == smallestUnit)
				{
					parts.Add(value + abbreviations[i]);
				}
			}
			return string.Join(mode == TimeMode.Numeral ? ":" : " ", parts.ToArray());
		}
	}
}
