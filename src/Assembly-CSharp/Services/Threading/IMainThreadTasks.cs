/*
 * Passes actions to the main thread, optionally followed by a second action, and accepts normal
 * and error log messages.
 */
using System;

namespace TorvaTia
{
    public interface IMainThreadTasks
    {
        void Call(Action action);
        void CallOnMainThreadThen(Action onMainThread, Action onAfter);
        void Log(string msg);
        void LogError(string msg);
    }
}
