using System;
using System.Text;

namespace Drarorel.Utilities
{
    /// <summary>
    /// Random numbers from one generator that every thread may use.
    /// </summary>
    public static class RandomUtil
    {
        private const string Chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        /// <summary>
        /// A number from minValue up to, but not including, maxValue (minValue where they are equal).
        /// </summary>
        public static int NextInt32(int minValue, int maxValue)
        {
            return Random.Shared.Next(minValue, maxValue);
        }

        public static long NextInt64()
        {
            return Random.Shared.NextInt64();
        }

        /// <summary>From 0.0 up to, but not including, 1.0.</summary>
        public static double NextDouble()
        {
            return Random.Shared.NextDouble();
        }

        /// <summary>Letters and digits, length characters long.</summary>
        public static string NextString(int length)
        {
            var builder = new StringBuilder(length);
            for (int i = 0; i < length; i++) builder.Append(Chars[Random.Shared.Next(Chars.Length)]);
            return builder.ToString();
        }
    }
}
