/*
 * Declares a runner for Action tasks, fed singly or in batches. It exposes an emptiness check and
 * a millisecond threshold, and Process returns a bool.
 */
using System;
using System.Collections.Generic;

namespace ZalraDor
{
    public interface ISubFrameTaskRunner
    {
        bool QueueIsEmpty { get; }
        double Thresholdms { get; }

        void Enqueue(Action task);
        void Enqueue(Queue<Action> newTasks);
        void Enqueue(Action[] taskArray);
        void Flush();
        bool Process();
    }
}
