// Stand-in for Unity's UnityEngine.Event: the IMGUI event being processed (Event.current), built each frame from Input by GUIFrame.
namespace UnityEngine
{
    public sealed class Event
    {
        public static Event current { get; set; }

        // Mouse position in screen GUI coordinates (top-left origin); mousePosition is relative to the current clip (scroll view).
        internal Vector2 screenMousePosition;

        public EventType type { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }

        public Vector2 mousePosition
        {
            get { return screenMousePosition - GUIClip.Offset; }
            set { screenMousePosition = value + GUIClip.Offset; }
        }

        public void Use()
        {
            if (type == EventType.Repaint || type == EventType.Layout)
                return;
            type = EventType.Used;
        }

        public EventType GetTypeForControl(int controlID)
        {
            switch (type)
            {
                case EventType.MouseDown:
                case EventType.MouseUp:
                case EventType.MouseDrag:
                    return GUIUtility.hotControl == 0 || GUIUtility.hotControl == controlID ? type : EventType.Ignore;
                case EventType.KeyDown:
                    return GUIUtility.keyboardControl == 0 || GUIUtility.keyboardControl == controlID ? type : EventType.Ignore;
                default:
                    return type;
            }
        }
    }
}
