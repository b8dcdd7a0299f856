using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// Reaches UnityEngine.Input through IInputWrapper. Positions are in input space (pixels, bottom-left origin).
    /// </summary>
    public class InputWrapper : IInputWrapper
    {
        private const int LeftMouseButton = 0;
        private const int RightMouseButton = 1;

        public InputWrapper() { }

        /// <summary>
        /// The alternate (right) mouse button is held.
        /// </summary>
        public bool GetAlternateButton
        {
            get { return Input.GetMouseButton(RightMouseButton); }
        }

        public Vector2 MousePosition
        {
            get
            {
                Vector3 position = Input.mousePosition;
                return new Vector2(position.x, position.y);
            }
        }

        public int TouchCount
        {
            get { return Input.touchCount; }
        }

        public Touch[] Touches
        {
            get { return Input.touches; }
        }

        public float GetMouseScrollWheel()
        {
            return Input.GetAxis("Mouse ScrollWheel");
        }

        public bool GetMouseButton(int button)
        {
            return Input.GetMouseButton(button);
        }
    }
}
