using System;
using System.Net;
using System.Threading;

namespace DraleVik
{
    /// <summary>
    /// <para>Represents an asynchronous operation.</para>
    /// </summary>
    public class AzureAsyncResultBase : IAsyncResult
    {
        /// <summary>
        /// Signalled when the operation completes.
        /// </summary>
        private ManualResetEvent resetEvent;

        /// <summary>
        /// Initializes a new instance of the AzureAsyncResultBase class.
        /// </summary>
        /// <param name="asyncState">
        /// An object that contains state information for this asynchronous operation.
        /// </param>
        /// <param name="request">
        /// The request sent to the server endpoint.
        /// </param>
        public AzureAsyncResultBase(object asyncState, HttpWebRequest request)
        {
            // The event starts unsignalled and IsCompleted false; only Complete changes either of
            // them.
            this.AsyncState = asyncState;
            this.IsCompleted = false;
            this.resetEvent = new ManualResetEvent(false);
            this.Request = request;
        }

        /// <summary>
        /// Gets an object that contains state information for this asynchronous operation.
        /// </summary>
        public object AsyncState { get; private set; }

        /// <summary>
        /// Gets a WaitHandle that is used to wait for an asynchronous operation to complete.
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                // Once Complete has set this manual-reset event it stays signalled, so a wait that
                // starts after completion returns at once.
                return this.resetEvent;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the asynchronous operation completed synchronously.
        /// </summary>
        public bool CompletedSynchronously
        {
            get
            {
                // Always false, even if Complete runs before the caller gets this object back.
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the asynchronous operation has completed.
        /// </summary>
        /// <value>true if the operation is complete; otherwise, false.</value>
        public bool IsCompleted { get; private set; }

        /// <summary>
        /// Gets the request originally sent to the server.
        /// </summary>
        public HttpWebRequest Request { get; private set; }

        /// <summary>
        /// Sets the IsCompleted property to true and signals other threads waiting on the ManualResetEvent.
        /// </summary>
        public void Complete()
        {
            // IsCompleted is set before the event is signalled, so a thread that wakes on the
            // handle and then reads IsCompleted finds it true. Calling Complete again leaves both
            // unchanged.
            this.IsCompleted = true;
            this.resetEvent.Set();
        }
    }
}
