/*
 * Collects actions from any thread and, once per frame, passes them as one batch to a sub-frame
 * task queue. Enqueue adds an action under a write lock. Update runs in Unity's frame loop and,
 * under the same lock, copies then clears the pending actions. It hands that array on after
 * releasing the lock. Actions pile up until Init supplies the sub-frame queue.
 */
#region using statements
using UnityEngine;
using System.Collections.Generic;
using System.Threading;
#endregion

namespace ZalraDor
{
    /// <summary>
    /// Queues actions to run on the main thread.
    /// </summary>
    public class MainThreadTasksQueueBehaviour : MonoBehaviour, IMainThreadTasksQueue
    {
        private Queue<System.Action> tasks = new Queue<System.Action>(64);
        ReaderWriterLockSlim tasksLock = new ReaderWriterLockSlim();
        private ISubFrameTaskQueue subFrameTaskQueue;

        void Start()
        {
        }

        void Update()
        {
            System.Action[] operationArray = null;
            tasksLock.EnterWriteLock();
            try
            {
                // Before Init, pending actions are kept for a later frame rather than dropped.
                if (subFrameTaskQueue != null && tasks.Count > 0)
                {
                    int count = tasks.Count;
                    operationArray = new System.Action[count];
                    tasks.CopyTo(operationArray, 0);
                    tasks.Clear();
                }
            }
            finally
            {
                tasksLock.ExitWriteLock();
            }

            if (operationArray != null)
            {
                // Handing off outside the lock means callers of Enqueue never wait on the
                // sub-frame queue.
                subFrameTaskQueue.Enqueue(operationArray);
                operationArray = null;
            }
        }

        public void Init(ISubFrameTaskQueue subFrameTaskQueue)
        {
            this.subFrameTaskQueue = subFrameTaskQueue;
        }

        public void Enqueue(System.Action task)
        {
            tasksLock.EnterWriteLock();
            try
            {
                tasks.Enqueue(task);
            }
            finally
            {
                tasksLock.ExitWriteLock();
            }
        }
    }
}
