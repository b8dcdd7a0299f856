// Stand-in for Unity's UnityEngine.Touch and UnityEngine.TouchPhase: one finger on the screen (bottom-left origin).
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        private int m_FingerId;
        private Vector2 m_Position;
        private Vector2 m_PositionDelta;
        private float m_TimeDelta;
        private int m_TapCount;
        private TouchPhase m_Phase;

        internal Touch(int fingerId, Vector2 position, Vector2 delta, float timeDelta, int tapCount, TouchPhase phase)
        {
            m_FingerId = fingerId; m_Position = position; m_PositionDelta = delta; m_TimeDelta = timeDelta; m_TapCount = tapCount; m_Phase = phase;
        }

        /// <summary>
        /// Only these two are exposed. Unity also offers deltaPosition, deltaTime, tapCount and
        /// phase.
        /// </summary>
        public int fingerId { get { return m_FingerId; } set { m_FingerId = value; } }
        public Vector2 position { get { return m_Position; } set { m_Position = value; } }
    }
}
