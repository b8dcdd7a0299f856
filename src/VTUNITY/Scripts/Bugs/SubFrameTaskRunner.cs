/*
 * Holds a first-in, first-out queue of actions that callers drain one action per Process or
 * ProcessOneIfPresent call, or all at once with Flush. The three Enqueue overloads append single
 * actions, queues or arrays in their given order. The 8 ms threshold is only exposed for callers
 * to compare elapsed time against; this class never reads the time wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraDor;

namespace Bugs
{
    public class SubFrameTaskRunner : ISubFrameTaskRunner
    {
        private const double WorkThresholdms = 8d;

        private ITimeWrapper timeWrapper;
        private Queue<Action> tasks = new Queue<Action>(64);

        public SubFrameTaskRunner(ITimeWrapper timeWrapper)
        {
            this.timeWrapper = timeWrapper;
        }

        public bool QueueIsEmpty
        {
            get { return tasks.Count == 0; }
        }

        public double Thresholdms
        {
            get { return WorkThresholdms; }
        }

        public void Enqueue(Action task)
        {
            tasks.Enqueue(task);
        }

        public void Enqueue(Queue<Action> newTasks)
        {
            // Builds a new queue from the existing items followed by newTasks, so earlier work
            // still runs first.
            tasks = new Queue<Action>(tasks.Concat(newTasks));
        }

        public void Enqueue(Action[] taskArray)
        {
            foreach (Action task in taskArray)
            {
                tasks.Enqueue(task);
            }
        }

        public bool Process()
        {
            if (tasks.Count > 0)
            {
                // A null action dequeued here throws; only Flush skips null entries.
                tasks.Dequeue()();
            }

            // Returns whether work remains, so a loop such as while (Process()) stops right after
            // running the last action.
            return tasks.Count > 0;
        }

        public void ProcessOneIfPresent()
        {
            if (tasks.Count > 0)
            {
                tasks.Dequeue()();
            }
        }

        public void Flush()
        {
            while (tasks.Count > 0)
            {
                Action task = tasks.Dequeue();

                if (task != null)
                {
                    task();
                }
            }
        }
    }
}
