#region using statements
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
#endregion

namespace ZalraDor
{
    /// <summary>
    /// Runs queued tasks on the main thread, as many each frame as fit in the runner's time budget (at least one), so that
    /// long pipelines (map and fog of war building) are spread over frames without freezing the scene.
    /// </summary>
    public class SubFrameTaskRunnerMultiBehaviour : MonoBehaviour, ISubFrameTaskQueue
    {
        private ISubFrameTaskRunner taskRunner;
        private Stopwatch frameStopwatch = new Stopwatch();

        void Start()
        {
        }

        void Update()
        {
            if (taskRunner == null || taskRunner.QueueIsEmpty)
            {
                return;
            }

            frameStopwatch.Reset();
            frameStopwatch.Start();
            while (taskRunner.Process() && frameStopwatch.Elapsed.TotalMilliseconds < taskRunner.Thresholdms)
            {
            }
            frameStopwatch.Stop();
        }

        public void Init(ITimeWrapper timeWrapper)
        {
            taskRunner = new Bugs.SubFrameTaskRunner(timeWrapper);
        }

        public void Enqueue(Action task)
        {
            taskRunner.Enqueue(task);
        }

        public void Enqueue(Queue<Action> newTasks)
        {
            taskRunner.Enqueue(newTasks);
        }

        public void Enqueue(Action[] taskArray)
        {
            taskRunner.Enqueue(taskArray);
        }
    }
}
