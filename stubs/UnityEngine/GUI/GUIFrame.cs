// Stand-in for the IMGUI part of Unity's player loop: turns this frame's Input into Events and runs the OnGUI passes (Layout, each input event, Repaint).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class GUIFrame
    {
        private static Vector2 lastMousePosition;

        // Where the mouse went down (screen GUI coordinates), until it comes up.
        internal static Vector2 MouseDownPosition { get; private set; }
        internal static bool MouseDownValid { get; private set; }

        // Called once per frame by the player loop; the action calls OnGUI on every active, enabled behaviour.
        internal static void Run(Action callOnGUIOfAllBehaviours)
        {
            GUI.BeginFrame();
            List<Event> events = InputEvents();
            try
            {
                // Layout runs only once per frame here. Unity runs a Layout pass before every
                // event, Repaint included, unless useGUILayout is off.
                RunPass(callOnGUIOfAllBehaviours, NewEvent(EventType.Layout));
                foreach (Event evt in events)
                {
                    EventType type = evt.type;
                    if (type == EventType.MouseDown)
                    {
                        GUIUtility.hotControl = 0;
                        MouseDownPosition = evt.screenMousePosition;
                        MouseDownValid = true;
                    }
                    RunPass(callOnGUIOfAllBehaviours, evt);
                    if (type == EventType.MouseDown && evt.type != EventType.Used)
                        GUIUtility.keyboardControl = 0;
                    if (type == EventType.MouseUp)
                    {
                        GUIUtility.hotControl = 0;
                        MouseDownValid = false;
                    }
                }
                RunPass(callOnGUIOfAllBehaviours, NewEvent(EventType.Repaint));
            }
            finally
            {
                Event.current = null;
            }
        }

        internal static void Reset()
        {
            GUI.Reset();
            GUIUtility.Reset();
            MouseDownValid = false;
            lastMousePosition = new Vector2(0f, 0f);
            Event.current = null;
        }

        private static void RunPass(Action callOnGUIOfAllBehaviours, Event evt)
        {
            Event.current = evt;
            GUIUtility.BeginPass();
            GUIClip.Reset();
            GUI.BeginPass();
            try
            {
                callOnGUIOfAllBehaviours();
            }
            finally
            {
                GUIClip.Reset();
            }
        }

        private static Event NewEvent(EventType type)
        {
            Event evt = new Event { type = type };
            evt.screenMousePosition = MousePosition();
            return evt;
        }

        private static Vector2 MousePosition()
        {
            Vector3 mouse = Input.mousePosition;
            return new Vector2(mouse.x, Screen.height - mouse.y);
        }

        /// <summary>
        /// Events are rebuilt once per frame from the state of Input, so a frame gives at most one
        /// MouseDrag and one ScrollWheel. Unity instead queues each input event as the platform
        /// reports it.
        /// </summary>
        private static List<Event> InputEvents()
        {
            List<Event> events = new List<Event>();
            Vector2 mouse = MousePosition();
            for (int button = 0; button < 3; button++)
                if (Input.GetMouseButtonDown(button))
                    events.Add(MouseEvent(EventType.MouseDown, button, mouse, new Vector2(0f, 0f)));
            Vector2 moved = mouse - lastMousePosition;
            if (moved.x != 0f || moved.y != 0f)
            {
                for (int button = 0; button < 3; button++)
                {
                    if ((Input.GetMouseButton(button) || Input.GetMouseButtonUp(button)) && !Input.GetMouseButtonDown(button))
                    {
                        events.Add(MouseEvent(EventType.MouseDrag, button, mouse, moved));
                        break;
                    }
                }
            }
            for (int button = 0; button < 3; button++)
                if (Input.GetMouseButtonUp(button))
                    events.Add(MouseEvent(EventType.MouseUp, button, mouse, new Vector2(0f, 0f)));
            lastMousePosition = mouse;

            float wheel = Input.GetAxis("Mouse ScrollWheel");
            if (wheel != 0f)
                events.Add(MouseEvent(EventType.ScrollWheel, 0, mouse, new Vector2(0f, -wheel * 30f)));

            bool backspaceSent = false;
            foreach (KeyCode key in Input.KeysDownThisFrame)
            {
                if (key != KeyCode.None)
                {
                    events.Add(KeyEvent(key, '\0'));
                    backspaceSent |= key == KeyCode.Backspace;
                }
            }
            string typed = Input.inputString;
            if (!string.IsNullOrEmpty(typed))
            {
                foreach (char c in typed)
                {
                    if (c == '\b')
                    {
                        if (!backspaceSent)
                            events.Add(KeyEvent(KeyCode.Backspace, '\0'));
                    }
                    else
                    {
                        events.Add(KeyEvent(KeyCode.None, c));
                    }
                }
            }
            return events;
        }

        private static Event MouseEvent(EventType type, int button, Vector2 position, Vector2 delta)
        {
            Event evt = new Event { type = type, button = button, delta = delta, clickCount = type == EventType.MouseDown ? 1 : 0 };
            evt.screenMousePosition = position;
            return evt;
        }

        private static Event KeyEvent(KeyCode key, char character)
        {
            Event evt = new Event { type = EventType.KeyDown, keyCode = key, character = character };
            evt.screenMousePosition = lastMousePosition;
            return evt;
        }
    }
}
