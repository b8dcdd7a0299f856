/*
 * Queues callbacks on the .NET thread pool; each one runs later on a pool thread with a null state
 * argument.
 */
using System.Threading;

namespace ZalraDor
{
    /// <summary>
    /// Reaches System.Threading.ThreadPool through IThreadPoolWrapper.
    /// </summary>
    public class ThreadPoolWrapper : IThreadPoolWrapper
    {
        public ThreadPoolWrapper() { }

        public void QueueUserWorkItem(WaitCallback callback)
        {
            ThreadPool.QueueUserWorkItem(callback);
        }
    }
}
