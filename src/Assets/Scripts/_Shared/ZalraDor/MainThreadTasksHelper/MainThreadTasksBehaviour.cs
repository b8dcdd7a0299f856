#region using statements
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;
using ZalraDor;
#endregion

/// <summary>
/// Runs actions, queued from any thread, on the main thread in Update.
/// </summary>
public class MainThreadTasksBehaviour : MonoBehaviour, TorvaTia.IMainThreadTasks
{
    private Queue<Action> tasks = new Queue<Action>(64);
    private object tasksLock = new object();

    void Start()
    {
    }

    void Update()
    {
        Action[] operationArray = null;
        lock (tasksLock)
        {
            if (tasks.Count > 0)
            {
                operationArray = tasks.ToArray();
                tasks.Clear();
            }
        }

        if (operationArray != null)
        {
            foreach (Action task in operationArray)
            {
                task();
            }
        }
    }

    /// <summary>
    /// Runs the action on the main thread in the next Update.
    /// </summary>
    public void Call(Action action)
    {
        lock (tasksLock)
        {
            tasks.Enqueue(action);
        }
    }

    /// <summary>
    /// Runs onMainThread on the main thread, then onAfter on a thread pool thread.
    /// </summary>
    public void CallOnMainThreadThen(Action onMainThread, Action onAfter)
    {
        Call(() =>
        {
            onMainThread();
            if (onAfter != null)
            {
                ThreadPool.QueueUserWorkItem(notUsed => onAfter());
            }
        });
    }

    public void Log(string msg)
    {
        Call(() => SafeDebug.Log(msg));
    }

    public void LogError(string msg)
    {
        Call(() => SafeDebug.LogError(msg));
    }
}
