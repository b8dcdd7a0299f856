// Stand-in for Unity's UnityEngine.AsyncOperation: an engine operation a coroutine can wait for (isDone, progress).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        volatile bool m_Done;

        internal AsyncOperation(bool done) { m_Done = done; }

        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : 0f; } }

        internal void Complete() { m_Done = true; }
    }
}
