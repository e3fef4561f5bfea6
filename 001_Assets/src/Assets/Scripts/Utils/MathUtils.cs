/*
 * Math helpers: component-wise quaternion conversion between the multiplayer math type and
 * Unity's, clamps for float, long and int, and the crossing point of two lines given by integer
 * points.
 */
using System;
using Drarorel.DPPE.math;
using Drarorel.Multiplayer.Maths;
using Quaternion = Drarorel.Multiplayer.Maths.Quaternion;

namespace Assets.Scripts.Utils
{
    internal static class MathUtils
    {
        public static UnityEngine.Quaternion DrarorelToUnityQuaternion(this Quaternion q)
        {
            return new UnityEngine.Quaternion(q.X, q.Y, q.Z, q.W);
        }
        
        public static Quaternion UnityToDrarorelQuaternion(UnityEngine.Quaternion q)
        {
            return new Quaternion(q.x, q.y, q.z, q.w);
        }

        public static float Clamp(float value, float min, float max)
        {
            // If min exceeds max, the result is min, since Max is applied last.
            return Math.Max(Math.Min(value, max), min);
        }

        public static long Clamp(long value, long min, long max)
        {
            return Math.Max(Math.Min(value, max), min);
        }
		
		public static int Clamp(this int value, int min, int max)
        {
            return Math.Max(Math.Min(value, max), min);
        }

        public static Vector2Int LineIntersectionPoint (
            Vector2Int firstLineP1, Vector2Int firstLineP2, 
            Vector2Int secondLineP1, Vector2Int secondLineP2,
            out bool AreLinesParallel)
        {
            // Each line is put in the form A*x + B*y = C, and Cramer's rule then solves the pair;
            // the lines are infinite, not segments.
            float A1 = firstLineP2.Y - firstLineP1.Y;
            float B1 = firstLineP1.X - firstLineP2.X;
            float C1 = A1 * firstLineP1.X + B1 * firstLineP1.Y;

            float A2 = secondLineP2.Y - secondLineP1.Y;
            float B2 = secondLineP1.X - secondLineP2.X;
            float C2 = A2 * secondLineP1.X + B2 * secondLineP1.Y;

            float det = A1 * B2 - A2 * B1;
            // A zero determinant means the lines are parallel or identical. The flag is then set
            // and Zero returned, so callers must read the flag, because (0,0) can also be a real
            // intersection.
            AreLinesParallel = det == 0;

            if (AreLinesParallel) return Vector2Int.Zero;

            // Coordinates are computed in float and truncated toward zero. For example,
            // (0,0)-(2,2) and (0,2)-(2,0) give det -8, x = (0-8)/-8 = 1 and y = (-8-0)/-8 = 1.
            return new Vector2Int((int)((B2 * C1 - B1 * C2) / det), (int)((A1 * C2 - A2 * C1) / det));
        }
    }
}
