// Stand-in for Unity's UnityEngine.GUISkin: the built-in styles, customStyles, and look-up of a style by name (case-insensitive).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUISkin : Object
    {
        private static GUISkin defaultSkin;
        private static readonly GUIStyle ErrorStyle = new GUIStyle { name = "StyleNotFoundError" };
        private readonly HashSet<string> warnedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public GUIStyle box { get; set; } = new GUIStyle { name = "box", padding = new RectOffset(4, 4, 4, 4), wordWrap = true };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label", padding = new RectOffset(2, 2, 1, 2), wordWrap = true };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield", padding = new RectOffset(3, 3, 3, 3) };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button", padding = new RectOffset(6, 6, 3, 3) };
        public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle", padding = new RectOffset(15, 0, 3, 0) };
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = "verticalscrollbar", fixedWidth = 15f };
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];

        // The skin GUI.skin answers when none is set (Unity's built-in skin).
        internal static GUISkin Default
        {
            get
            {
                if (defaultSkin == null)
                    defaultSkin = new GUISkin { name = "GameSkin" };
                return defaultSkin;
            }
        }

        public GUIStyle FindStyle(string styleName)
        {
            // Only these six built-in styles are searched. Unity's skin also holds window,
            // scrollView, slider, scrollbar and other styles, and FindStyle finds those by name as
            // well.
            foreach (GUIStyle style in new[] { box, label, textField, button, toggle, verticalScrollbar })
                if (style != null && string.Equals(style.name, styleName, StringComparison.OrdinalIgnoreCase))
                    return style;
            if (customStyles != null)
                foreach (GUIStyle style in customStyles)
                    if (style != null && string.Equals(style.name, styleName, StringComparison.OrdinalIgnoreCase))
                        return style;
            return null;
        }

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style = FindStyle(styleName);
            if (style != null)
                return style;
            if (warnedNames.Add(styleName ?? string.Empty))
                Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "' " + (Event.current != null ? Event.current.type.ToString() : string.Empty));
            return ErrorStyle;
        }
    }
}
