/*
 * Wraps SubFrameTaskRunner in a MonoBehaviour that decides, for each enqueued action, whether to
 * run it at once or defer it to a coroutine that runs one queued action per frame. An action runs
 * immediately only if the queue is empty and it is either the first action of the current frame or
 * arrives within the runner's 8 ms threshold of that first action. Otherwise it is queued behind
 * earlier deferred work, which keeps first-in, first-out order. Init must be called before any
 * Enqueue, because taskRunner is created there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

namespace Bugs
{
    public class SubFrameTaskRunnerBehaviour : MonoBehaviour, ISubFrameTaskQueue
    {
        private SubFrameTaskRunner taskRunner;
        /// <summary>
        /// True while ProcessTasks is draining, so each enqueue path starts at most one coroutine.
        /// </summary>
        private bool processing;
        private int frameWhenTaskQueued;
        private DateTime timeWhenFirstTaskOfFrameQueued;

        void Start()
        {
            timeWhenFirstTaskOfFrameQueued = DateTime.Now;
        }

        void Update()
        {
        }

        public void Init(ITimeWrapper timeWrapper)
        {
            taskRunner = new SubFrameTaskRunner(timeWrapper);
        }

        public void Enqueue(Action task)
        {
            int frame = Time.frameCount;
            DateTime now = DateTime.Now;

            // Example: the first action of frame 100 arrives at time t and runs at once; another
            // arrives in frame 100 at t+9 ms, passes this check as false, fails the 8 ms test
            // below, and is queued even though the queue is empty.
            if (frame > frameWhenTaskQueued)
            {
                frameWhenTaskQueued = frame;
                timeWhenFirstTaskOfFrameQueued = now;

                if (taskRunner.QueueIsEmpty)
                {
                    task();
                }
                else
                {
                    EnqueueAndStartProcessing(task);
                }
            }
            else if ((DateTime.Now - timeWhenFirstTaskOfFrameQueued).TotalMilliseconds < taskRunner.Thresholdms)
            {
                if (taskRunner.QueueIsEmpty)
                {
                    task();
                }
                else
                {
                    EnqueueAndStartProcessing(task);
                }
            }
            else
            {
                EnqueueAndStartProcessing(task);
            }
        }

        public void Enqueue(Queue<Action> newTasks)
        {
            taskRunner.Enqueue(newTasks);

            if (!processing)
            {
                StartCoroutine(ProcessTasks());
            }
        }

        public void Enqueue(Action[] taskArray)
        {
            taskRunner.Enqueue(taskArray);

            if (!processing)
            {
                StartCoroutine(ProcessTasks());
            }
        }

        private void EnqueueAndStartProcessing(Action task)
        {
            taskRunner.Enqueue(task);

            if (!processing)
            {
                StartCoroutine(ProcessTasks());
            }
        }

        private IEnumerator ProcessTasks()
        {
            processing = true;

            // The first yield defers draining to the next frame, so queued work never runs inside
            // the Enqueue call that started the coroutine.
            yield return null;

            while (taskRunner.Process())
            {
                yield return null;
            }

            processing = false;
        }
    }
}
