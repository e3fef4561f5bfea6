/*
 * Adds Euclidean length, normalization and distance to integer vectors, computing with floats and
 * truncating back to integers where a vector is returned.
 */
using System;
using Drarorel.Multiplayer.Maths;

namespace Assets.Scripts.Utils
{
    public static class Vector2iExt
    {
        public static float Length(this Vector2i a)
        {
            return (float)Math.Sqrt(a.X * a.X + a.Y * a.Y);
        }

        public static Vector2i Normalize(this Vector2i a)
        {
            float inverseLength = 1.0f / Length(a);
            // Scaled components truncate toward zero, e.g. (3,4) has length 5, scales to (0.6,0.8)
            // and becomes (0,0); only axis-aligned vectors keep a 1.
            return new Vector2i((int) (a.X*inverseLength), (int) (a.Y*inverseLength));
        }

        public static float DistanceTo(this Vector2i a, Vector2i b)
        {
            return Length(new Vector2i(a.X - b.X, a.Y - b.Y));
        }
    }
}
