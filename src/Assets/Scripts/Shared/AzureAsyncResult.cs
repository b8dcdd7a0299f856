/*
 * Implements IAsyncResult over a manual-reset event that starts unsignaled. Complete sets
 * IsCompleted and signals the event, which releases every waiter and stays signaled.
 * CompletedSynchronously is always false.
 */
using System;
using System.Threading;

namespace DraleVik
{
	public class AzureAsyncResult : IAsyncResult
	{
		private ManualResetEvent resetEvent;

		public AzureAsyncResult(object asyncState)
		{
			this.AsyncState = asyncState;
			this.IsCompleted = false;
			this.resetEvent = new ManualResetEvent(false);
		}

		public object AsyncState { get; private set; }

		public WaitHandle AsyncWaitHandle
		{
			get
			{
				return this.resetEvent;
			}
		}

		public bool CompletedSynchronously
		{
			get
			{
				return false;
			}
		}

		public bool IsCompleted { get; private set; }

		public void Complete()
		{
			this.IsCompleted = true;
			this.resetEvent.Set();
		}
	}
}
