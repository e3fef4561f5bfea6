/*
 * Reports Unity's frame time and frame delta as whole milliseconds, truncated, so 1.2345 s becomes
 * 1234. Both methods are virtual, so subclasses can override them.
 */
using UnityEngine;

namespace Drarorel.SDK.Utilities
{
    public class TimeHelper
    {
        public TimeHelper()
        {
        }

        public virtual int CurrentTime()
        {
            return (int) (Time.time * 1000f);
        }

        public virtual int DeltaTime()
        {
            return (int) (Time.deltaTime * 1000f);
        }
    }
}
