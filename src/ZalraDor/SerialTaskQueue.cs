#region using statements
using System;
using System.Collections.Generic;
using UnityEngine;
#endregion

namespace ZalraDor
{
    /// <summary>
    /// Class SerialTaskQueue.
    /// </summary>
    public class SerialTaskQueue
    {
        /// <summary>
        /// Used only in the dequeue log message.
        /// </summary>
        string debugName;

        /// <summary>
        /// Every task delegate must invoke exactly one of its callbacks, exactly once. If none is
        /// called, executingTask stays true and every later item stalls. A second call runs
        /// RunNextItem again and starts the next task before this one is finished.
        /// </summary>
        public delegate void TaskActionActionString(Action onSucceeded, Action<string> onFailed);

        public delegate void TaskStringActionActionString(string s0, Action onSucceeded, Action<string> onFailed);

        public delegate void TaskStringActionStringActionString(string s0, Action<string> onSucceeded, Action<string> onFailed);

        public delegate void TaskStringStringActionActionString(string s0, string s1, Action onSucceeded, Action<string> onFailed);

        /// <summary>
        /// A single callback serves as both success and failure, so RunNextItem follows it whatever
        /// the bool is.
        /// </summary>
        public delegate void TaskStringActionBool(string s0, Action<bool> onComplete);

        public delegate void TaskStringWrapModeActionTextureActionString(string s0, TextureWrapMode twm, Action<Texture2D> onSucceeded, Action<string> onFailed);

        public delegate void TaskTexture2DStringActionActionString(Texture2D t0, string s0, Action onSucceeded, Action<string> onFailed);

        Queue<System.Action> tasks;
        /// <summary>
        /// True from the moment a task starts until RunNextItem finds the queue empty. It stays
        /// true across back-to-back tasks.
        /// </summary>
        bool executingTask = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialTaskQueue"/> class.
        /// </summary>
        public SerialTaskQueue(string debugName)
        {
            this.debugName = debugName;

            tasks = new Queue<System.Action>();
        }

        public void Enqueue(TaskActionActionString taskMethod, Action arg0, Action<string> arg1)
        {
            //Create a task action to call the appropriate method with appeded
            //completion and failed methods.
            Action task = () =>
            {
                // The caller's callback runs before RunNextItem, so it sees its result before the
                // next task begins. If that callback is null or throws, RunNextItem is never
                // reached and the queue stops advancing.
                taskMethod.Invoke(
                         () =>
                         {
                             //On success, call the caller's success func and run the next
                             //item in the queue.
                             arg0();
                             RunNextItem();
                         },
                         (s) =>
                         {
                             //On error, call the caller's error func and run the next
                             //item in the queue.
                             arg1(s);
                             // Failure also advances the queue, so one failed task does not hold
                             // back the ones behind it.
                             RunNextItem();
                         }
                        );
            };

            //Queue the item
            Enqueue(task);
        }

        public void Enqueue(TaskStringActionActionString taskMethod, string s0, Action a1, Action<string> as0)
        {
            //Create a task action to call the appropriate method with appeded
            //completion and failed methods.
            Action task = () =>
            {
                taskMethod.Invoke(
                         s0,
                         () =>
                         {
                             //On success, call the caller's success func and run the next
                             //item in the queue.
                             a1();
                             RunNextItem();
                         },
                         (s) =>
                         {
                             //On error, call the caller's error func and run the next
                             //item in the queue.
                             as0(s);
                             RunNextItem();
                         }
                        );
            };

            //Queue the item
            Enqueue(task);
        }

        public void Enqueue(TaskStringActionBool taskMethod, string arg0, Action<bool> arg1)
        {
            //Create a task action to call the appropriate method with appeded
            //completion and failed methods.
            Action task = () =>
            {
                taskMethod.Invoke(
                         arg0,
                         (b) =>
                         {
                             //On success, call the caller's success func and run the next
                             //item in the queue.
                             arg1(b);
                             RunNextItem();
                         }
                        );
            };

            //Queue the item
            Enqueue(task);
        }

        public void Enqueue(TaskStringActionStringActionString taskMethod, string arg0, Action<string> arg1, Action<string> arg2)
        {
            //Create a task action to call the appropriate method with appeded
            //completion and failed methods.
            Action task = () =>
            {
                taskMethod.Invoke(
                         arg0,
                         (s) =>
                         {
                             //On success, call the caller's success func and run the next
                             //item in the queue.
                             arg1(s);
                             RunNextItem();
                         },
                         (s) =>
                         {
                             //On error, call the caller's error func and run the next
                             //item in the queue.
                             arg2(s);
                             RunNextItem();
                         }
                        );
            };

            //Queue the item
            Enqueue(task);
        }

        /// <summary>
        /// Enqueues the specified task method.
        /// </summary>
        /// <param name="taskMethod">The task method.</param>
        /// <param name="arg0">The first string argument.</param>
        /// <param name="arg1">The second string argument.</param>
        /// <param name="arg2">The completion method.</param>
        /// <param name="arg3">The failed method.</param>
        public void Enqueue(TaskStringStringActionActionString taskMethod, string arg0, string arg1, Action arg2, Action<string> arg3)
        {
            //Create a task action to call the appropriate method with appeded
            //completion and failed methods.
            Action task = () =>
            {
                taskMethod.Invoke(
                         arg0,
                         arg1,
                         () =>
                         {
                             //On success, call the caller's success func and run the next
                             //item in the queue.
                             arg2();
                             RunNextItem();
                         },
                         (s) =>
                         {
                             //On error, call the caller's error func and run the next
                             //item in the queue.
                             arg3(s);
                             RunNextItem();
                         }
                        );
            };

            //Queue the item
            Enqueue(task);
        }

        public void Enqueue(TaskStringWrapModeActionTextureActionString taskMethod, string s0, TextureWrapMode twm, Action<Texture2D> a0, Action<string> as0)
        {
            //Create a task action to call the appropriate method with appeded
            //completion and failed methods.
            Action task = () =>
            {
                taskMethod.Invoke(
                         s0,
                         twm,
                         (tex) =>
                         {
                             //On success, call the caller's success func and run the next
                             //item in the queue.
                             a0(tex);
                             RunNextItem();
                         },
                         (s) =>
                         {
                             //On error, call the caller's error func and run the next
                             //item in the queue.
                             as0(s);
                             RunNextItem();
                         }
                        );
            };

            //Queue the item
            Enqueue(task);
        }

        public void Enqueue(TaskTexture2DStringActionActionString taskMethod, Texture2D tex0, string str0, Action act0, Action<string> act1)
        {
            Action task = () =>
            {
                taskMethod.Invoke(
                         tex0,
                         str0,
                         () =>
                         {
                             //On success, call the caller's success func and run the next
                             //item in the queue.
                             act0();
                             RunNextItem();
                         },
                         (s) =>
                         {
                             //On error, call the caller's error func and run the next
                             //item in the queue.
                             act1(s);
                             RunNextItem();
                         }
                        );
            };

            //Queue the item
            Enqueue(task);
        }
        
        /// <summary>
        /// Enqueues the specified task method.  If no task method is currently
        /// being executed, this task method will be automatically executed.
        /// Otherwise it will execute when all proceeding tasks have completed.
        /// </summary>
        /// <param name="task">The task method.</param>
        void Enqueue(Action task)
        {

            // Checking the count as well as the flag makes a new task wait behind anything already
            // queued, which keeps strict first-in, first-out order.
            if (executingTask || tasks.Count > 0)
            {
                tasks.Enqueue(task);
            }
            else
            {
                // This is set before task() runs. An Enqueue made while the task is running,
                // including one from inside it, is then queued instead of started alongside it.
                executingTask = true;
                // If the task completes synchronously, its callback reaches RunNextItem from
                // inside this call. A chain of synchronous tasks therefore nests deeper on the
                // stack with each item.
                task();
            }
        }

        /// <summary>
        /// Executes the next task, or ends the queue if no tasks remain.
        /// </summary>
        void RunNextItem()
        {
            if (tasks.Count > 0)
            {
                //An item exists, run it.
                SafeDebug.Log("Dequeueing " + debugName + " task.");

                // executingTask stays true here because the dequeued task now owns the running
                // slot.
                Action nextTask = tasks.Dequeue();
                nextTask();
            }
            else
            {
                //No more items, the queue is complete.
                executingTask = false;
            }
        }
    }
}
