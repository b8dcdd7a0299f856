/*
 * Forwards analytics calls to a Java singleton that StartSession fetches, and sends some events to
 * GA.API.Design.NewEvent as well. Every Java call is skipped in the editor or when no instance was
 * obtained. Before StartSession, calls reach only the GA side.
 */
using UnityEngine;
using ZalraDor;

namespace DraleVik
{
    public static class AnalyticsBridge
    {
        private static AndroidJavaObject androidAnalytics;

        private const string EventCategoryPurchaseSubscription = "Subscription";

        private const string EventCategorySubscriber = "Subscriber";

        public static void StartSession()
        {
            if (!Application.isEditor)
            {
                var androidAnalyticsClass = new AndroidJavaClass("com.veltanor.threedvirtualtabletop.exported.Analytics");

                // getInstance may return null; the result is kept either way, and a null leaves
                // every later Java call disabled.
                androidAnalytics = androidAnalyticsClass.CallStatic<AndroidJavaObject>("getInstance");
                if (androidAnalytics != null)
                {
                    SafeDebug.Log("androidAnalytics instance not null.");
                    androidAnalytics.Call("startSession");
                }
                else
                {
                    SafeDebug.Log("androidAnalytics is null.");
                }

                if (androidAnalytics != null)
                {
                    SafeDebug.Log("androidAnalytics has been set up");
                }
                else
                {
                    SafeDebug.Log("androidAnalytics not set up properly.");
                }
            }
        }

        public static void EndSession()
        {
            if (!Application.isEditor && androidAnalytics != null)
            {
                androidAnalytics.Call("endSession");
            }
        }

        public static void LogError(string description, string stackTrace)
        {
            if (!Application.isEditor && androidAnalytics != null)
            {
                androidAnalytics.Call("logError", description, stackTrace);
            }
        }

        public static void LogException(string description, string stackTrace)
        {
            if (!Application.isEditor && androidAnalytics != null)
            {
                androidAnalytics.Call("logException", description, stackTrace);
            }
        }

        public static void LogEvent(string eventName)
        {
            // The GA call runs even in the editor; only the Java call is guarded.
            GA.API.Design.NewEvent(eventName);
            
            if (!Application.isEditor && androidAnalytics != null)
            {
                androidAnalytics.Call("logEvent", eventName);
            }
        }

        public static void LogEvent(string category, string eventName)
        {
            // For example, LogEvent("Menu", "Open") sends "Menu:Open" to GA but passes category
            // and name separately to Java.
            string combined = category + ":" + eventName;
            GA.API.Design.NewEvent(combined);

            if (!Application.isEditor && androidAnalytics != null)
            {
                androidAnalytics.Call("logEvent", category, eventName);
            }
        }

        public static void LogPurchaseOfSubscription(string description)
        {
            if (!Application.isEditor && androidAnalytics != null)
            {
                // Purchases go only to Java, under the Subscription category, and are not sent to
                // GA.
                androidAnalytics.Call("logEvent", EventCategoryPurchaseSubscription, description);
            }
        }

        public static void LogScreen(string screenName)
        {
            if (!Application.isEditor && androidAnalytics != null)
            {
                androidAnalytics.Call("logScreen", screenName);
            }
        }

        public static void LogSubscriberEvent(string description)
        {
            // The prefix matches the Subscriber category constant, so GA and Java see the same
            // category for these events.
            string combined = "Subscriber:" + description;
            GA.API.Design.NewEvent(combined);

            if (!Application.isEditor && androidAnalytics != null)
            {
                androidAnalytics.Call("logEvent", EventCategorySubscriber, description);
            }
        }
    }
}
