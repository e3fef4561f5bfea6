/*
 * Computes integer sine and cosine from a whole-degree table: GetSinScaled folds any angle into
 * the first quarter turn, interpolates linearly between neighbouring degrees and restores the
 * sign, and GetCosScaled reuses it shifted by a quarter turn.
 */
namespace Drarorel.DPPE.math
{
    /// <summary>
    /// Integer sine and cosine. Angles are in thousandths of a degree, results are scaled by 1000.
    /// </summary>
    public static class DPPETrig
    {
        /// <summary>
        /// sin of each whole degree from 0 to 90, times 1000.
        /// </summary>
        private static readonly int[] SinTable =
        {
            0, 17, 35, 52, 70, 87, 105, 122, 139, 156, 174, 191, 208, 225, 242, 259, 276, 292, 309, 326,
            342, 358, 375, 391, 407, 423, 438, 454, 469, 485, 500, 515, 530, 545, 559, 574, 588, 602, 616, 629,
            643, 656, 669, 682, 695, 707, 719, 731, 743, 755, 766, 777, 788, 799, 809, 819, 829, 839, 848, 857,
            866, 875, 883, 891, 899, 906, 914, 921, 927, 934, 940, 946, 951, 956, 961, 966, 970, 974, 978, 982,
            985, 988, 990, 993, 995, 996, 998, 999, 999, 1000, 1000
        };

        private const int FULL_TURN = 360000;
        private const int HALF_TURN = 180000;
        private const int QUARTER_TURN = 90000;

        public static int GetSinScaled(int angle)
        {
            // C# remainder keeps the sign, so -90000 stays negative here and the next step lifts
            // it to 270000.
            angle %= FULL_TURN;
            if (angle < 0)
            {
                angle += FULL_TURN;
            }

            int sign = 1;
            // For example, 270000 becomes 90000 with sign -1, giving -1000.
            if (angle >= HALF_TURN)
            {
                angle -= HALF_TURN;
                sign = -1;
            }
            // Mirrors 90 to 180 degrees onto 0 to 90: 135500 becomes 44500.
            if (angle > QUARTER_TURN)
            {
                angle = HALF_TURN - angle;
            }

            // Linear interpolation between the whole degrees around the angle.
            int degree = angle / 1000;
            int fraction = angle % 1000;
            int value = SinTable[degree];
            // At 90000 the fraction is zero, so degree + 1 never reads past the table's last
            // entry.
            if (fraction != 0)
            {
                value += (SinTable[degree + 1] - value) * fraction / 1000;
            }
            return sign * value;
        }

        public static int GetCosScaled(int angle)
        {
            // Taking the remainder first keeps the addition from overflowing for angles near
            // int.MaxValue.
            return GetSinScaled(angle % FULL_TURN + QUARTER_TURN);
        }
    }
}
