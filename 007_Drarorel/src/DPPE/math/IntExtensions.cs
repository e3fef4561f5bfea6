namespace Drarorel.DPPE.math
{
    /// <summary>
    /// Integer square roots, so the physics gives the same result on every device.
    /// </summary>
    public static class IntExtensions
    {
        /// <summary>
        /// Floor of the square root; zero for zero and negative values.
        /// </summary>
        public static int ISqrt(int value)
        {
            return (int)LSqrt(value);
        }

        /// <summary>
        /// Floor of the square root by Newton's method on integers; zero for zero and negative values.
        /// </summary>
        public static long LSqrt(long value)
        {
            if (value <= 0)
            {
                return 0;
            }

            long x = value;
            long y = (x + 1) / 2;
            while (y < x)
            {
                x = y;
                y = (x + value / x) / 2;
            }
            return x;
        }
    }
}
