/*
 * Puts thread-pool work queuing behind an interface that takes a WaitCallback.
 */
using System.Threading;

namespace ZalraDor
{
    public interface IThreadPoolWrapper
    {
        void QueueUserWorkItem(WaitCallback callback);
    }
}
