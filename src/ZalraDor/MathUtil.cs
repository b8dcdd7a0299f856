namespace ZalraDor
{
    /// <summary>
    /// Integer helpers.
    /// </summary>
    public static class MathUtil
    {
        /// <summary>
        /// The smallest power of 2 that is greater than n (1 for n below 1).
        /// </summary>
        public static int NextPowerOf2GreaterThan(int n)
        {
            int powerOf2 = 1;
            while (powerOf2 > 0 && powerOf2 <= n)
            {
                powerOf2 <<= 1;
            }
            return powerOf2;
        }

        /// <summary>
        /// The smallest power of 2 that is equal to or greater than n (1 for n below 1).
        /// </summary>
        public static int PowerOf2EqualOrGreaterThan(int n)
        {
            int powerOf2 = 1;
            while (powerOf2 > 0 && powerOf2 < n)
            {
                powerOf2 <<= 1;
            }
            return powerOf2;
        }
    }
}
