// Stand-in for Unity's UnityEngine.Debug and UnityEngine.StackTraceUtility: log lines to standard output and to Application's log callbacks.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Debug
    {
        [ThreadStatic] static bool s_InCallback;
        static readonly object s_Lock = new object();

        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }

        public static void LogException(Exception exception) { LogException(exception, null); }
        /// <summary>
        /// The context argument is ignored here, whereas Unity links the logged exception to that
        /// object in the Console window.
        /// </summary>
        public static void LogException(Exception exception, Object context)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            string stack = exception.StackTrace ?? "";
            Output(condition + "\n" + stack);
            Dispatch(condition, stack, LogType.Exception);
        }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Output(type == LogType.Log ? text : type + ": " + text);
            Dispatch(text, StackTraceUtility.ExtractStackTrace(), type);
        }

        static void Output(string text)
        {
            lock (s_Lock) Console.Out.WriteLine(text);
        }

        static void Dispatch(string condition, string stack, LogType type)
        {
            if (s_InCallback) return;
            s_InCallback = true;
            try
            {
                Application.DispatchLog(condition, stack, type);
            }
            catch (Exception e)
            {
                Output("Exception in a log callback: " + e);
            }
            finally
            {
                s_InCallback = false;
            }
        }
    }

    public class StackTraceUtility
    {
        public static string ExtractStackTrace() { return new StackTrace(1, true).ToString(); }
    }
}
