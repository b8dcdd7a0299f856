using System;
using System.Collections.Generic;

// Like a tail call in functional programming, this is a way to run subsequent actions in a queue in the next frame, in case the previous action froze the scene.
namespace ZalraDor
{
    /// <summary>
    /// Runs tasks against one target strictly one at a time, in the order they were enqueued. Each
    /// task must call onComplete exactly once, or every later task waits forever.
    /// </summary>
    public class AsyncQueue<T> : IAsyncQueue<T>
    {
        public delegate void AsyncQueueAction(T target, Action onComplete);

        private bool executingATask;
        private T target;
        private Queue<AsyncQueueAction> queueForTarget;
        private ISubFrameTaskQueue subFrameTaskQueue;

        public AsyncQueue(T target, ISubFrameTaskQueue subFrameTaskQueue)
        {
            this.target = target;
            this.queueForTarget = new Queue<AsyncQueueAction>();
            this.subFrameTaskQueue = subFrameTaskQueue;
        }

        public void Enqueue(AsyncQueueAction task)
        {
            // Checking the queue count as well keeps a new task from jumping ahead of tasks that
            // are still waiting.
            if (executingATask || queueForTarget.Count > 0)
            {
                queueForTarget.Enqueue(task);
            }
            else
            {
                executingATask = true;
                task(target, OnComplete);
            }
        }

        private void OnComplete()
        {
            if (queueForTarget.Count > 0)
            {
                AsyncQueueAction dequeued = queueForTarget.Dequeue();
                // Only the first task of a burst runs synchronously. Each later one is handed to
                // subFrameTaskQueue.
                subFrameTaskQueue.Enqueue(() => {
                    dequeued(target, OnComplete);
                });
            }
            else
            {
                // Cleared only once the queue is empty, so the next Enqueue runs at once.
                executingATask = false;
            }
        }
    }
}
