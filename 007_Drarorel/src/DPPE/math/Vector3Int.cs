/*
 * Fixed-point 3D vector for spin, with the same length-1000 unit convention as the 2D physics
 * vector. Length and Cross widen products to long before narrowing to int, and Normalize rescales
 * the vector in place rather than returning a copy.
 */
using System;

namespace Drarorel.DPPE.math
{
    /// <summary>
    /// Integer 3D vector, used for spin. The table plane is (x, 0, y); unit vectors have length 1000.
    /// </summary>
    public struct Vector3Int : IEquatable<Vector3Int>
    {
        public int X;
        public int Y;
        public int Z;

        public Vector3Int(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3Int Zero
        {
            get { return new Vector3Int(0, 0, 0); }
        }

        /// <summary>
        /// The unit vertical axis, length 1000.
        /// </summary>
        public static Vector3Int Up
        {
            get { return new Vector3Int(0, 1000, 0); }
        }

        public int Length
        {
            // Summing in long keeps the squares from overflowing before IntExtensions.LSqrt takes
            // the root.
            get { return (int)IntExtensions.LSqrt((long)X * X + (long)Y * Y + (long)Z * Z); }
        }

        /// <summary>
        /// Scales this vector in place to length 1000; the zero vector stays zero.
        /// </summary>
        public void Normalize()
        {
            // As a mutating method on a struct, calling it on a copy, such as a value read from a
            // property, leaves the original unchanged.
            int length = Length;
            if (length == 0)
            {
                return;
            }
            X = (int)((long)X * 1000 / length);
            Y = (int)((long)Y * 1000 / length);
            Z = (int)((long)Z * 1000 / length);
        }

        public static Vector3Int Cross(Vector3Int a, Vector3Int b)
        {
            // Two unit vectors give components up to 1,000,000, so the result carries a scale of
            // 1000 squared: Cross((1000, 0, 0), Up) = (0, 0, 1000000), which Normalize brings back
            // to (0, 0, 1000).
            return new Vector3Int(
                (int)((long)a.Y * b.Z - (long)a.Z * b.Y),
                (int)((long)a.Z * b.X - (long)a.X * b.Z),
                (int)((long)a.X * b.Y - (long)a.Y * b.X));
        }

        public static Vector3Int operator +(Vector3Int a, Vector3Int b)
        {
            return new Vector3Int(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3Int operator *(Vector3Int a, int k)
        {
            return new Vector3Int(a.X * k, a.Y * k, a.Z * k);
        }

        public static Vector3Int operator /(Vector3Int a, int k)
        {
            return new Vector3Int(a.X / k, a.Y / k, a.Z / k);
        }

        public static bool operator ==(Vector3Int a, Vector3Int b)
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Vector3Int a, Vector3Int b)
        {
            return !(a == b);
        }

        public bool Equals(Vector3Int other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3Int && this == (Vector3Int)obj;
        }

        public override int GetHashCode()
        {
            // Each step multiplies by 397 before the xor, so the same values in another order hash
            // differently: (1, 0, 0) gives 157609 and (0, 0, 1) gives 1.
            return (X * 397 ^ Y) * 397 ^ Z;
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ", " + Z + ")";
        }
    }
}
