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
            return UnityEngine.Mathf.NextPowerOfTwo(UnityEngine.Mathf.Max(n + 1, 1));
        }

        /// <summary>
        /// The smallest power of 2 that is equal to or greater than n (1 for n below 1).
        /// </summary>
        public static int PowerOf2EqualOrGreaterThan(int n)
        {
            return UnityEngine.Mathf.NextPowerOfTwo(UnityEngine.Mathf.Max(n, 1));
        }
    }
}
