/*
 * Declares a task queue that is initialised with an ITimeWrapper and accepts tasks singly, as a
 * Queue or as an array.
 */
using System;
using System.Collections.Generic;

namespace ZalraDor
{
    public interface ISubFrameTaskQueue
    {
        void Init(ITimeWrapper timeWrapper);

        void Enqueue(Action task);
        void Enqueue(Queue<Action> newTasks);
        void Enqueue(Action[] taskArray);
    }
}
