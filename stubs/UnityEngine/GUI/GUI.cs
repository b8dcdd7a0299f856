// Stand-in for Unity's UnityEngine.GUI: explicit-rect IMGUI controls that answer this frame's events, and the record of the controls drawn in the last frame (GUI.RecordedControls).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // One control drawn in the Repaint pass of the last frame: its kind (Label, Button, Box, Toggle, TextField, Texture, Style),
    // the visible part of its rect in screen coordinates (top-left origin, after scroll views), its text without rich-text tags
    // (a texture's name for Texture), its style's name, its value (Toggle) and whether it has keyboard focus (TextField).
    public sealed class GUIControlRecord
    {
        public string Kind;
        public Rect Rect;
        public string Text;
        public string Style;
        public bool Value;
        public bool Focused;

        public override string ToString()
        {
            return Kind + " (" + Rect.x + ", " + Rect.y + ", " + Rect.width + ", " + Rect.height + ") \"" + Text + "\"" + (Kind == "Toggle" ? (Value ? " [on]" : " [off]") : string.Empty) + (Focused ? " [focused]" : string.Empty);
        }
    }

    public static class GUI
    {
        private static GUISkin currentSkin;
        private static readonly List<GUIControlRecord> recorded = new List<GUIControlRecord>();

        // The controls drawn in the Repaint pass of the last frame, in drawing order.
        public static IReadOnlyList<GUIControlRecord> RecordedControls { get { return recorded; } }

        public static GUISkin skin
        {
            // This stub returns a skin whenever it is read, even outside OnGUI, while Unity throws
            // an ArgumentException when GUI.skin is read outside OnGUI.
            get { return currentSkin != null ? currentSkin : GUISkin.Default; }
            set { currentSkin = value; }
        }

        public static void Label(Rect position, string text)
        {
            Label(position, new GUIContent(text), skin.label);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Label(position, new GUIContent(text), style);
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            DrawOnRepaint("Label", position, content.text, style);
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            GUIUtility.GetControlID(0, FocusType.Passive);
            DrawOnRepaint("Box", position, text, style);
        }

        public static bool Button(Rect position, string text)
        {
            return DoButton(position, text, skin.button);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return DoButton(position, text, style);
        }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            return DoButton(position, content.text, style);
        }

        public static bool Toggle(Rect position, bool value, GUIContent content)
        {
            GUIStyle style = skin.toggle;
            int id = GUIUtility.GetControlID(0, FocusType.Passive);
            Event evt = Event.current;
            if (evt != null && evt.type == EventType.Repaint)
                Record("Toggle", position, content.text, style, value, false);
            else if (Clicked(id, position))
                return !value;
            return value;
        }

        public static string TextField(Rect position, string text, int maxLength)
        {
            if (text == null)
                text = string.Empty;
            if (maxLength >= 0 && text.Length > maxLength)
                text = text.Substring(0, maxLength);
            int id = GUIUtility.GetControlID(0, FocusType.Keyboard);
            Event evt = Event.current;
            if (evt == null)
                return text;
            switch (evt.type)
            {
                case EventType.MouseDown:
                    if (HitTest(position, evt))
                    {
                        GUIUtility.hotControl = id;
                        GUIUtility.keyboardControl = id;
                        evt.Use();
                    }
                    break;
                case EventType.MouseUp:
                    if (GUIUtility.hotControl == id)
                    {
                        GUIUtility.hotControl = 0;
                        evt.Use();
                    }
                    break;
                case EventType.KeyDown:
                    if (GUIUtility.keyboardControl != id)
                        break;
                    // Only Backspace and typed characters edit the text, and always at its end.
                    // Unity's text field also keeps a cursor and a selection, moves them with the
                    // arrow keys, and deletes and inserts at the cursor.
                    if (evt.keyCode == KeyCode.Backspace)
                    {
                        if (text.Length > 0)
                            text = text.Substring(0, text.Length - 1);
                        evt.Use();
                    }
                    else if (evt.character != '\0' && !char.IsControl(evt.character))
                    {
                        if (maxLength < 0 || text.Length < maxLength)
                            text += evt.character;
                        evt.Use();
                    }
                    break;
                case EventType.Repaint:
                    Record("TextField", position, text, skin.textField, false, GUIUtility.keyboardControl == id);
                    break;
            }
            return text;
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            // scaleMode is ignored and nothing is drawn. Unity draws the image scaled to fit
            // position according to scaleMode.
            DrawOnRepaint("Texture", position, image != null ? image.name : string.Empty, null);
        }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
        {
            DrawTextureWithTexCoords(position, image, texCoords, true);
        }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend)
        {
            // texCoords and alphaBlend are ignored and nothing is drawn. Unity draws only the part
            // of the texture that texCoords selects, blended or not as alphaBlend says.
            DrawOnRepaint("Texture", position, image != null ? image.name : string.Empty, null);
        }

        // Clips to position (less the vertical scrollbar when the content is taller), scrolls with the wheel,
        // clamps the scroll position to the content and shifts what follows by it, until EndScrollView.
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            GUIUtility.GetControlID(0, FocusType.Passive);
            float clipWidth = position.width;
            if (viewRect.height > position.height)
                clipWidth -= skin.verticalScrollbar.fixedWidth;
            // Unlike Unity, no room is kept for a horizontal scrollbar when the content is wider,
            // and no scrollbars are drawn or can be dragged.
            float clipHeight = position.height;
            Event evt = Event.current;
            if (evt != null && evt.type == EventType.ScrollWheel && HitTest(position, evt))
            {
                scrollPosition.x += evt.delta.x * 20f;
                scrollPosition.y += evt.delta.y * 20f;
                evt.Use();
            }
            scrollPosition.x = Math.Max(0f, Math.Min(scrollPosition.x, viewRect.width - clipWidth));
            scrollPosition.y = Math.Max(0f, Math.Min(scrollPosition.y, viewRect.height - clipHeight));
            Rect screenClip = GUIClip.ToScreen(new Rect(position.x, position.y, clipWidth, clipHeight));
            GUIClip.Push(screenClip, new Vector2(screenClip.x - scrollPosition.x - viewRect.x, screenClip.y - scrollPosition.y - viewRect.y));
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            GUIClip.Pop();
        }

        // A button-like control: takes the mouse on MouseDown inside it, and is clicked on MouseUp inside it when it holds
        // the mouse, or when the press began inside it too (so a tap still lands if control IDs shifted between frames).
        private static bool DoButton(Rect position, string text, GUIStyle style)
        {
            int id = GUIUtility.GetControlID(0, FocusType.Passive);
            Event evt = Event.current;
            if (evt != null && evt.type == EventType.Repaint)
            {
                Record("Button", position, text, style, false, false);
                return false;
            }
            return Clicked(id, position);
        }

        private static bool Clicked(int id, Rect position)
        {
            Event evt = Event.current;
            if (evt == null)
                return false;
            if (evt.type == EventType.MouseDown)
            {
                if (HitTest(position, evt))
                {
                    GUIUtility.hotControl = id;
                    evt.Use();
                }
            }
            else if (evt.type == EventType.MouseUp)
            {
                bool holdsMouse = GUIUtility.hotControl == id;
                if (holdsMouse)
                    GUIUtility.hotControl = 0;
                // Unity reports a click only when the control holds the mouse, while this stub
                // also accepts a press that began inside the same rect.
                bool pressedHere = GUIFrame.MouseDownValid && GUIClip.ToScreen(position).Contains(GUIFrame.MouseDownPosition);
                if ((holdsMouse || pressedHere) && HitTest(position, evt))
                {
                    evt.Use();
                    return true;
                }
                if (holdsMouse)
                    evt.Use();
            }
            return false;
        }

        private static bool HitTest(Rect position, Event evt)
        {
            Vector2 mouse = evt.screenMousePosition;
            return GUIClip.ToScreen(position).Contains(mouse) && GUIClip.Visible.Contains(mouse);
        }

        private static void DrawOnRepaint(string kind, Rect position, string text, GUIStyle style)
        {
            Event evt = Event.current;
            if (evt != null && evt.type == EventType.Repaint)
                Record(kind, position, text, style, false, false);
        }

        internal static void Record(string kind, Rect position, string text, GUIStyle style, bool value, bool focused)
        {
            Event evt = Event.current;
            if (evt == null || evt.type != EventType.Repaint)
                return;
            Rect visible = GUIClip.Intersect(GUIClip.ToScreen(position), GUIClip.Visible);
            if (visible.width <= 0f || visible.height <= 0f)
                return;
            recorded.Add(new GUIControlRecord
            {
                Kind = kind,
                Rect = visible,
                Text = GUIStyle.VisibleText(text),
                Style = style != null ? style.name : string.Empty,
                Value = value,
                Focused = focused,
            });
        }

        internal static void BeginFrame()
        {
            recorded.Clear();
        }

        // Like Unity, each OnGUI pass starts with the built-in skin until the game sets its own.
        internal static void BeginPass()
        {
            currentSkin = null;
        }

        internal static void Reset()
        {
            currentSkin = null;
            recorded.Clear();
        }
    }
}
