/*
 * Reports whether the subscription has a free trial on this platform.
 */
namespace ZalraDor
{
    public interface IPlatform
    {
        bool SubscriptionHasFreeTrial { get; }
    }
}
