/*
 * Clamps a float into min..max; when min exceeds max, the result is max.
 */
using System;

namespace Drarorel.ClientSDK.Core
{
    public static class MathUtils
    {
        public static float Clamp(float value, float min, float max)
        {
            return Math.Min(Math.Max(value, min), max);
        }
    }
}
