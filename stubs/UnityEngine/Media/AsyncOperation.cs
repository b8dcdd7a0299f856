// Stand-in for Unity's UnityEngine.AsyncOperation: an engine operation a coroutine can wait for (isDone).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        volatile bool m_Done;

        internal AsyncOperation(bool done) { m_Done = done; }

        public bool isDone { get { return m_Done; } }

        internal void Complete() { m_Done = true; }
    }
}
