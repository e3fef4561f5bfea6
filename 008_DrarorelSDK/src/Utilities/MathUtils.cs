/*
 * Clamps a float into the range from min to max; if min exceeds max, the result is max.
 */
using System;

namespace Drarorel.SDK.Utilities
{
    public static class MathUtils
    {
        public static float Clamp(float value, float min, float max)
        {
            return Math.Min(Math.Max(value, min), max);
        }
    }
}
