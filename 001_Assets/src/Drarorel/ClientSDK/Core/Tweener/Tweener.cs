/*
 * A component that runs tweens on its GameObject against one shared clock. ObjectTo adds or reuses
 * the component and records the changes with the current time. On each Update the component eases
 * every record's progress, writes start plus eased progress times the distance to the target, then
 * removes finished records and calls their callbacks.
 */
using Drarorel.SDK.Utilities;
using UnityEngine;
using System.Collections.Generic;
using System;
using Drarorel.Runtime;

namespace Drarorel.ClientSDK.Core.Tweener 
{
    public class Tweener : MonoBehaviour
    {
        public List<AbstractTweenRecord> tweenRecords;
        /// <summary>
        /// One clock shared by every Tweener component. Start times, durations and PassedTime all
        /// use its units.
        /// </summary>
        public static TimeHelper timeProvider = new TimeHelper();

        public static Tweener ObjectTo(GameObject go, List<PropertyChange> changes, int duration, Action<object> callback = null)
        {
            Tweener tweener = go.GetComponent<Tweener>();
            if (tweener == null)
            {
                tweener = go.AddComponent<Tweener>();
            }

            tweener.Add(changes, duration, callback);

            return tweener;
        }

        public void Awake()
        {
            // Add relies on this list, so Awake must have run before the first Add.
            this.tweenRecords = new List<AbstractTweenRecord>();
        }

        public void Add(List<PropertyChange> changes, int duration, Action<object> callback = null) 
        {
            var record = InstanceProvider.Get<AbstractTweenRecord>();
            record.changes = changes;
            record.duration = duration;
            record.startTime = timeProvider.CurrentTime();
            record.callback = callback;

            tweenRecords.Add(record); 
        }

        public int PassedTime(int index = 0)
        {
            var tweenRecord = tweenRecords[index];
           return timeProvider.CurrentTime() - tweenRecord.startTime;
        }

        public int TimeLeft(int index = 0)
        {
            var tweenRecord = tweenRecords[index];
            // Becomes negative once time passes the end, until the next Update removes the record:
            // a duration of 500 after 620 units gives -120.
            return tweenRecord.duration - PassedTime(index);
        }

        public void Update() 
        {
            var time = timeProvider.CurrentTime();

            var removalList = new List<AbstractTweenRecord>();
            foreach (var tweenRecord in tweenRecords)
            {
                var passedTime = time - tweenRecord.startTime;

                // With start 1000, duration 500 and time 1250 this is 0.5. From time 1500 onward
                // it stays at 1.
                var normalizedTime = Mathf.Clamp(passedTime / (float)tweenRecord.duration, 0.0f, 1);

                // A finished record is still applied below in this frame, so properties reach
                // their targets before the record is removed.
                if (normalizedTime == 1)
                {
                    removalList.Add(tweenRecord);
                }

                foreach (var change in tweenRecord.changes)
                {
                    // Easing types not handled below leave progress linear.
                    var modifiedNormalizedTime = normalizedTime;
                    var targetMinusStart = change.targetValue - change.startValue;
                    if (change.easingType == Easing.EaseIn)
                    {
                        // Slow start: t 0.5 becomes 1 - sin(π/4), about 0.29.
                        modifiedNormalizedTime = 1 - Mathf.Sin(0.5f*Mathf.PI * (1 - modifiedNormalizedTime));
                    }
                    else if (change.easingType == Easing.EaseOut)
                    {
                        // Fast start: t 0.5 becomes sin(π/4), about 0.71.
                        modifiedNormalizedTime = Mathf.Sin(0.5f*Mathf.PI * modifiedNormalizedTime);
                    }
                    else if (change.easingType == Easing.EaseInOut)
                    {
                        // Slow at both ends: t 0.25 becomes 0.25 - 1/(2π), about 0.09, while t 0.5
                        // stays 0.5.
                        modifiedNormalizedTime += -Mathf.Sin(modifiedNormalizedTime*2*Mathf.PI)/(2*Mathf.PI);
                    }
                    
                    else if (change.easingType == Easing.EaseOutExpSq)
                    {
                        // Square root: t 0.25 becomes 0.5.
                        modifiedNormalizedTime = Mathf.Pow(modifiedNormalizedTime, 0.5f);
                    } 

                    else if (change.easingType == Easing.EaseOutExpQd)
                    {
                        // Fourth root: t 0.0625 becomes 0.5.
                        modifiedNormalizedTime = Mathf.Pow(modifiedNormalizedTime, 0.25f);
                    }

                    var newValue = change.startValue + targetMinusStart * modifiedNormalizedTime;
                    change.property.SetValue(newValue);
                }
            }

            // Removal waits until after the loop because the list cannot change while it is being
            // enumerated. The callback receives this Tweener, not the record.
            foreach (var removal in removalList)
            {
                InstanceProvider.Release(removal);
                tweenRecords.Remove(removal);
                if (removal.callback != null)
                {
                    removal.callback(this);
                }
            }
        }
    }
}
