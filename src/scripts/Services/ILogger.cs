/*
 * Log sink for debug and error messages, subscription purchases and screens shown by sku.
 */
namespace ZalraDor
{
    public interface ILogger
    {
        void LogDebug(string message);
        void LogError(string message);
        void LogPurchaseOfSubscription(string description);
        void LogScreen(string sku);
    }
}
