/*
 * Implements ILogger by sending debug and error messages to SafeDebug and subscription purchases
 * and screen views to AnalyticsBridge.
 */
using DraleVik;
using ZalraDor;

public class Logger : ILogger
{
    public void LogDebug(string message)
    {
        SafeDebug.Log(message);
    }
    public void LogError(string message)
    {
        SafeDebug.LogError(message);
    }
    public void LogPurchaseOfSubscription(string sku)
    {
        AnalyticsBridge.LogPurchaseOfSubscription(sku);
    }
    public void LogScreen(string screenName)
    {
        AnalyticsBridge.LogScreen(screenName);
    }
}
