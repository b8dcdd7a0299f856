using System;
using System.Collections.Generic;
using System.Threading;

namespace ZalraDor
{
    /// <summary>
    /// Named one-shot timers whose callbacks are run on the main thread through the main thread tasks queue.
    /// A new interval with the name of one that is pending replaces it.
    /// </summary>
    public class TimeWrapper : ITimeWrapper
    {
        private IMainThreadTasksQueue mainThreadTasksQueue;
        private Dictionary<string, Timer> timers = new Dictionary<string, Timer>();
        private object timersLock = new object();

        public TimeWrapper(IMainThreadTasksQueue mainThreadTasksQueue)
        {
            this.mainThreadTasksQueue = mainThreadTasksQueue;
        }

        public void Cancel(string name)
        {
            lock (timersLock)
            {
                Timer timer;
                if (timers.TryGetValue(name, out timer))
                {
                    timers.Remove(name);
                    timer.Dispose();
                }
            }
        }

        /// <summary>
        /// Calls onElapsed on the main thread once, after the given number of milliseconds, unless the interval is cancelled first.
        /// </summary>
        public void NewInterval(double milliseconds, string name, Action onElapsed)
        {
            lock (timersLock)
            {
                Cancel(name);
                Timer timer = null;
                timer = new Timer(notUsed => OnTimerElapsed(name, timer, onElapsed));
                timers.Add(name, timer);
                timer.Change((long)Math.Max(0d, milliseconds), Timeout.Infinite);
            }
        }

        public DateTime UTCNow()
        {
            return DateTime.UtcNow;
        }

        private void OnTimerElapsed(string name, Timer timer, Action onElapsed)
        {
            lock (timersLock)
            {
                Timer current;
                if (!timers.TryGetValue(name, out current) || current != timer)
                {
                    return;
                }
            }

            mainThreadTasksQueue.Enqueue(() =>
            {
                bool stillPending = false;
                lock (timersLock)
                {
                    Timer current;
                    if (timers.TryGetValue(name, out current) && current == timer)
                    {
                        timers.Remove(name);
                        timer.Dispose();
                        stillPending = true;
                    }
                }

                // Not cancelled or replaced while waiting for the main thread.
                if (stillPending)
                {
                    onElapsed();
                }
            });
        }
    }
}
