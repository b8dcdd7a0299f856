// Stand-in for Unity's UnityEngine.Input: mouse, touches (the left button mirrors one finger), wheel and keys, fed from outside
// through a queue of steps (one step applied per frame). Feed coordinates are GUI coordinates (top-left origin).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        class Step
        {
            public bool HasPosition;
            public Vector2 GuiPosition;
            public int Button = -1;
            public bool Press;      // button down (else up) when Button >= 0
            public float Scroll;
            public KeyCode Key = KeyCode.None;
            public bool KeyPress;   // key down (else up) when Key != None
            public string Text;
        }

        static readonly Queue<Step> s_Queue = new Queue<Step>();
        static Vector3 s_MousePosition;
        static Vector3 s_PreviousMousePosition;
        static readonly bool[] s_Held = new bool[3];
        static readonly bool[] s_Down = new bool[3];
        static readonly bool[] s_Up = new bool[3];
        static float s_Scroll;
        static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
        static string s_InputString = "";
        static Touch[] s_Touches = new Touch[0];

        // Number of drag steps between the press and the release.
        public static int DragMoveSteps = 8;

        // ---- feed API (for the host program and tests) ----
        // A tap (left button / one finger) at GUI point (x, y): pressed in one frame, released in the next.
        public static void QueueTap(float x, float y)
        {
            QueueButton(0, true, x, y);
            QueueButton(0, false, x, y);
        }
        // Press at (x1, y1), move in DragMoveSteps frames to (x2, y2), release there. Button 0 is also a touch.
        public static void QueueDrag(float x1, float y1, float x2, float y2, int button)
        {
            QueueButton(button, true, x1, y1);
            for (int i = 1; i <= DragMoveSteps; i++)
            {
                float t = (float)i / DragMoveSteps;
                QueueMouseMove(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t);
            }
            QueueButton(button, false, x2, y2);
        }
        public static void QueueButton(int button, bool down, float x, float y)
        {
            s_Queue.Enqueue(new Step { HasPosition = true, GuiPosition = new Vector2(x, y), Button = button, Press = down });
        }
        public static void QueueMouseMove(float x, float y)
        {
            s_Queue.Enqueue(new Step { HasPosition = true, GuiPosition = new Vector2(x, y) });
        }
        // One frame with the "Mouse ScrollWheel" axis at delta.
        public static void QueueScroll(float delta) { s_Queue.Enqueue(new Step { Scroll = delta }); }
        // Key pressed in one frame (GetKeyDown) and released in the next (GetKeyUp).
        public static void QueueKey(KeyCode key)
        {
            s_Queue.Enqueue(new Step { Key = key, KeyPress = true, Text = KeyText(key) });
            s_Queue.Enqueue(new Step { Key = key, KeyPress = false });
        }
        // One frame whose inputString is text (typed characters).
        public static void QueueText(string text) { s_Queue.Enqueue(new Step { Text = text }); }
        // A frame with no input change.
        public static void QueueIdle() { s_Queue.Enqueue(new Step()); }
        public static int PendingSteps { get { return s_Queue.Count; } }

        static string KeyText(KeyCode key)
        {
            if (key == KeyCode.Backspace) return "\b";
            if (key == KeyCode.Return || key == KeyCode.KeypadEnter) return "\n";
            return null;
        }

        // Applies the next queued step: called by PlayerLoop at the start of each frame.
        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++) { s_Down[i] = false; s_Up[i] = false; }
            s_Scroll = 0f;
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            s_InputString = "";
            s_PreviousMousePosition = s_MousePosition;
            if (s_Queue.Count > 0)
            {
                Step step = s_Queue.Dequeue();
                if (step.HasPosition) s_MousePosition = new Vector3(step.GuiPosition.x, Screen.height - step.GuiPosition.y, 0f);
                if (step.Button >= 0 && step.Button < 3)
                {
                    if (step.Press && !s_Held[step.Button]) { s_Held[step.Button] = true; s_Down[step.Button] = true; }
                    else if (!step.Press && s_Held[step.Button]) { s_Held[step.Button] = false; s_Up[step.Button] = true; }
                }
                s_Scroll = step.Scroll;
                if (step.Key != KeyCode.None)
                {
                    if (step.KeyPress) { s_KeysHeld.Add(step.Key); s_KeysDown.Add(step.Key); }
                    else if (s_KeysHeld.Remove(step.Key)) s_KeysUp.Add(step.Key);
                }
                if (step.Text != null) s_InputString = step.Text;
            }
            UpdateTouches();
        }

        static void UpdateTouches()
        {
            if (!s_Held[0] && !s_Up[0]) { s_Touches = new Touch[0]; return; }
            Vector2 delta = s_MousePosition - s_PreviousMousePosition;
            TouchPhase phase;
            if (s_Down[0]) { phase = TouchPhase.Began; delta = Vector2.zero; }
            else if (s_Up[0]) phase = TouchPhase.Ended;
            else if (delta.sqrMagnitude > 0f) phase = TouchPhase.Moved;
            else phase = TouchPhase.Stationary;
            s_Touches = new Touch[] { new Touch(0, s_MousePosition, delta, Time.deltaTime, 1, phase) };
        }

        internal static void ResetState()
        {
            s_Queue.Clear();
            s_MousePosition = Vector3.zero;
            s_PreviousMousePosition = Vector3.zero;
            for (int i = 0; i < 3; i++) { s_Held[i] = false; s_Down[i] = false; s_Up[i] = false; }
            s_Scroll = 0f;
            s_KeysHeld.Clear(); s_KeysDown.Clear(); s_KeysUp.Clear();
            s_InputString = "";
            s_Touches = new Touch[0];
        }

        // ---- Unity API ----
        // Bottom-left origin, in pixels.
        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_Held[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_Down[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && s_Up[button]; }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Mouse ScrollWheel": return s_Scroll;
                case "Mouse X": return s_MousePosition.x - s_PreviousMousePosition.x;
                case "Mouse Y": return s_MousePosition.y - s_PreviousMousePosition.y;
                default: return 0f;
            }
        }

        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key) || MouseKey(key, s_Up); }
        static bool MouseKey(KeyCode key, bool[] state)
        {
            int b = key - KeyCode.Mouse0;
            return b >= 0 && b < 3 && state[b];
        }

        // Keys that went down in this frame (for IMGUI key events).
        public static IEnumerable<KeyCode> KeysDownThisFrame { get { return new List<KeyCode>(s_KeysDown); } }

        public static string inputString { get { return s_InputString; } }
    }
}
