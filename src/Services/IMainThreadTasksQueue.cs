/*
 * Accepts actions through Enqueue to be run on the main thread.
 */
using System;

namespace ZalraDor
{
    public interface IMainThreadTasksQueue
    {
        void Enqueue(Action task);
    }
}
