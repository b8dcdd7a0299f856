/*
 * Accepts AsyncQueue<T>.AsyncQueueAction tasks through Enqueue.
 */
namespace ZalraDor
{
    public interface IAsyncQueue<T>
    {
        void Enqueue(AsyncQueue<T>.AsyncQueueAction task);
    }
}
