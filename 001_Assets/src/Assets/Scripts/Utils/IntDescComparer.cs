/*
 * Orders integers from largest to smallest by swapping the operands of CompareTo.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Utils
{
    internal class IntDescComparer : IComparer<int>
    {
        public int Compare(int x, int y)
        {
            return y.CompareTo(x);
        }
    }
}
