/*
 * Returns Unity's scaled game time and frame delta as whole milliseconds, dropping fractions; for
 * example, 1.2345 s gives 1234.
 */
using UnityEngine;

namespace Drarorel.ClientSDK.Core
{
    public class TimeProvider
    {
        public virtual int CurrentTime()
        {
            return (int) (Time.time*1000);
        }

        public virtual int DeltaTime()
        {
            return (int) (Time.deltaTime*1000);
        }
    }
}
