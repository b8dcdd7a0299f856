/*
 * Runs deferred actions one at a time for a single owner. A caller checks
 * BusySoTaskQueuedToRunLater before starting work. If the queue is idle, it marks itself busy and
 * returns false so the caller proceeds now. If busy, it stores the action and returns true.
 * Finished clears the flag and runs the oldest stored action, which is expected to re-enter and
 * claim the queue again.
 */
using System;
using System.Collections.Generic;
using ZalraDor;

namespace DraleVik
{
	public class SerialTaskQueue
	{
		private string debugName;
		private Queue<Action> tasks;

		public SerialTaskQueue(string debugName)
		{
			this.debugName = debugName;
			this.tasks = new Queue<Action>();
		}

		public bool Busy { get; private set; }

		/// <summary>
		/// The false result means the caller now owns the queue and must eventually call Finished.
		/// </summary>
		public bool BusySoTaskQueuedToRunLater(Action task)
		{
			if (this.Busy)
			{
				this.tasks.Enqueue(task);
				SafeDebug.Log("SerialTaskQueue for " + this.debugName + " task queued.");
				return true;
			}
			else
			{
				SafeDebug.Log("SerialTaskQueue for " + this.debugName + " immediate execution.");
				this.Busy = true;
				return false;
			}
		}

		/// <summary>
		/// Busy is cleared before dequeuing so the dequeued action's own check succeeds instead of
		/// re-queuing itself.
		/// </summary>
		public void Finished()
		{
			this.Busy = false;
			if (this.tasks.Count > 0)
			{
				SafeDebug.Log("SerialTaskQueue.Finished() for " + this.debugName + ", dequeueing another task.");
				var task = this.tasks.Dequeue();
				// The action runs on the caller's stack inside Finished. A task that completes
				// synchronously and calls Finished again therefore nests deeper.
				task();
			}
			else
			{
				SafeDebug.Log("SerialTaskQueue.Finished(), " + this.debugName + " queue is now empty.");
			}
		}
	}
}
