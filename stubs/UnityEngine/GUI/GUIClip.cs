// Stand-in for Unity's internal GUIClip: the stack of scroll-view clips that maps control rects to screen rects (top-left origin).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class GUIClip
    {
        private struct Clip
        {
            public Vector2 Offset;
            public Rect Visible;
        }

        private static readonly List<Clip> Stack = new List<Clip>();

        // Screen position of the current clip's coordinate origin.
        internal static Vector2 Offset { get; private set; }
        // The part of the screen the current clip shows.
        internal static Rect Visible { get; private set; }

        internal static void Reset()
        {
            Stack.Clear();
            Offset = new Vector2(0f, 0f);
            Visible = new Rect(0f, 0f, Screen.width, Screen.height);
        }

        internal static void Push(Rect screenRect, Vector2 contentOffset)
        {
            Stack.Add(new Clip { Offset = Offset, Visible = Visible });
            Visible = Intersect(Visible, screenRect);
            Offset = contentOffset;
        }

        internal static void Pop()
        {
            if (Stack.Count == 0)
                return;
            Clip clip = Stack[Stack.Count - 1];
            Stack.RemoveAt(Stack.Count - 1);
            Offset = clip.Offset;
            Visible = clip.Visible;
        }

        internal static Rect ToScreen(Rect rect)
        {
            return new Rect(rect.x + Offset.x, rect.y + Offset.y, rect.width, rect.height);
        }

        internal static Rect Intersect(Rect a, Rect b)
        {
            float xMin = Math.Max(a.xMin, b.xMin);
            float yMin = Math.Max(a.yMin, b.yMin);
            float xMax = Math.Min(a.xMax, b.xMax);
            float yMax = Math.Min(a.yMax, b.yMax);
            return new Rect(xMin, yMin, Math.Max(0f, xMax - xMin), Math.Max(0f, yMax - yMin));
        }
    }
}
