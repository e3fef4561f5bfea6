/*
 * Keeps one static list of tweens whose times are passed in by the caller instead of being read
 * from a clock. Tween records the changes and the start time. Each Update call moves every
 * property linearly toward its target and drops the tweens that have finished.
 */
using System.Collections.Generic;
using Drarorel.SDK.Utilities;
using UnityEngine;

namespace Drarorel.ClientSDK.Core.Tweener
{
	public static class IntTweener
	{
		private static LinkedList<AbstractTweenRecord> tweens = new LinkedList<AbstractTweenRecord>();

		public static void Tween(object obj, List<PropertyChange> changes, int duration, int startTime, System.Action<object> callback = null)
		{
			tweens.AddLast(new AbstractTweenRecord()
			{
				changes = changes,
				duration = duration,
				startTime = startTime, 
				callback = callback
			});
		}

		public static void Tween(object obj, IProperty property, float targetValue, int duration, int startTime, System.Action<object> callback = null)
		{
			var propertyChange = new PropertyChange();
			// The property's current value must be a boxed float, or this unboxing cast fails.
			propertyChange.startValue = (float)(property.GetValue());
			propertyChange.targetValue = targetValue;
			propertyChange.property = property;
			
			Tween(obj, new List<PropertyChange>() { propertyChange }, duration, startTime, callback);
		}

		public static void Update(int currentTime)
		{
			List<AbstractTweenRecord> completedTweens = new List<AbstractTweenRecord>();

			foreach (var tweenRecord in tweens)
			{
				float timePassed = currentTime - tweenRecord.startTime;
				var changeValue = MathUtils.Clamp(timePassed / tweenRecord.duration, 0f, 1f);

				foreach (var change in tweenRecord.changes)
				{
					var diff = change.startValue - change.targetValue;
					// This equals start + (target - start) * t. With start 10, target 30 and t
					// 0.25 it sets 15.
					change.property.SetValue(change.startValue - diff * changeValue);
				}

				if (changeValue == 1)
				{
					completedTweens.Add(tweenRecord);
				}
			}

			// Removal and callbacks run after the loop because a LinkedList cannot change while it
			// is being enumerated. Each callback receives the finished record.
			foreach (var tweenRecord in completedTweens)
			{
				tweens.Remove(tweenRecord);
				if (tweenRecord.callback != null)
				{
					tweenRecord.callback(tweenRecord);
				}
			}
		}
	}
}
