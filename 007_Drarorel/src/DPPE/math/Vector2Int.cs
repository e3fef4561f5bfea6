/*
 * Fixed-point 2D vector math for the physics: integer components, with lengths, dot products and
 * rotations worked out in long arithmetic and narrowed back to int. Normalize and RotateByDegrees
 * keep the convention that a unit vector has length 1000, and ToVector2i and the Vector2i
 * constructor copy both components to and from Vector2i.
 */
using System;
using Drarorel.Multiplayer.Maths;

namespace Drarorel.DPPE.math
{
    /// <summary>
    /// Integer 2D vector of the physics. Positions are in physics units; unit vectors and normals
    /// have length 1000. The product of two vectors is their dot product.
    /// </summary>
    public struct Vector2Int : IEquatable<Vector2Int>
    {
        public int X;
        public int Y;

        public Vector2Int(int x, int y)
        {
            X = x;
            Y = y;
        }

        public Vector2Int(Vector2i vector)
        {
            X = vector.X;
            Y = vector.Y;
        }

        public static Vector2Int Zero
        {
            get { return new Vector2Int(0, 0); }
        }

        public int Length
        {
            // Squares are summed in long so large components cannot overflow before
            // IntExtensions.LSqrt takes the root.
            get { return (int)IntExtensions.LSqrt((long)X * X + (long)Y * Y); }
        }

        public int LengthSquard
        {
            // Unlike Length, the long sum is narrowed to int here, so it is exact only while X*X +
            // Y*Y stays within int range, a length under about 46341.
            get { return (int)((long)X * X + (long)Y * Y); }
        }

        /// <summary>
        /// Returns this direction with length 1000; the zero vector stays zero.
        /// </summary>
        public Vector2Int Normalize()
        {
            int length = Length;
            if (length == 0)
            {
                return Zero;
            }
            // For example (3000, 4000), length 5000, gives (600, 800); division truncates toward
            // zero, so other directions may come out a little under 1000.
            return new Vector2Int((int)((long)X * 1000 / length), (int)((long)Y * 1000 / length));
        }

        /// <summary>
        /// Rotates counterclockwise by an angle in thousandths of a degree.
        /// </summary>
        public Vector2Int RotateByDegrees(int angle)
        {
            long sin = DPPETrig.GetSinScaled(angle);
            long cos = DPPETrig.GetCosScaled(angle);
            // Standard counterclockwise rotation matrix in long arithmetic; dividing by 1000 takes
            // out the scale of the sine and cosine values, truncating toward zero.
            return new Vector2Int((int)((X * cos - Y * sin) / 1000), (int)((X * sin + Y * cos) / 1000));
        }

        public Vector2i ToVector2i()
        {
            return new Vector2i(X, Y);
        }

        public static int Distance(Vector2Int a, Vector2Int b)
        {
            return (a - b).Length;
        }

        /// <summary>
        /// Component by component product.
        /// </summary>
        public static Vector2Int Zip(Vector2Int a, Vector2Int b)
        {
            return new Vector2Int(a.X * b.X, a.Y * b.Y);
        }

        public static Vector2Int operator +(Vector2Int a, Vector2Int b)
        {
            return new Vector2Int(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2Int operator -(Vector2Int a, Vector2Int b)
        {
            return new Vector2Int(a.X - b.X, a.Y - b.Y);
        }

        /// <summary>
        /// Dot product.
        /// </summary>
        public static int operator *(Vector2Int a, Vector2Int b)
        {
            // Products are widened to long before the sum; two length-1000 vectors give a value
            // from -1,000,000 to 1,000,000, e.g. (1000, 0) * (600, 800) = 600,000.
            return (int)((long)a.X * b.X + (long)a.Y * b.Y);
        }

        public static Vector2Int operator *(Vector2Int a, int k)
        {
            return new Vector2Int(a.X * k, a.Y * k);
        }

        public static Vector2Int operator *(int k, Vector2Int a)
        {
            return new Vector2Int(a.X * k, a.Y * k);
        }

        public static Vector2Int operator /(Vector2Int a, int k)
        {
            // Truncates toward zero per component; a k of zero throws DivideByZeroException.
            return new Vector2Int(a.X / k, a.Y / k);
        }

        public static bool operator ==(Vector2Int a, Vector2Int b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Vector2Int a, Vector2Int b)
        {
            return !(a == b);
        }

        public bool Equals(Vector2Int other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2Int && this == (Vector2Int)obj;
        }

        public override int GetHashCode()
        {
            // Multiplying X by 397 before the xor keeps swapped components apart: (1, 0) hashes to
            // 397, (0, 1) to 1.
            return X * 397 ^ Y;
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }
}
