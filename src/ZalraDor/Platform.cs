using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// Specific platform behaviour.
    /// </summary>
    public class Platform : IPlatform
    {
        /// <summary>
        /// Stateless, so every instance reports the same fixed values.
        /// </summary>
        public Platform() { }

        /// <summary>
        /// Google play only
        /// </summary>
        public bool SubscriptionHasFreeTrial { get { return true; } }
    }
}
