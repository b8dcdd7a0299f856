using System;
using UnityEngine;
using TorvaTia;

/// <summary>
/// A popover that emerges above the point pressed, holding a remove (minus) button; pressing it raises RemoveEvent.
/// </summary>
public class RemovePopoverView : GUIView, IPopoverView
{
    public event GUIEventHandler RemoveEvent;

    /// <summary>
    /// Draws the popover grown to <paramref name="completeness"/> (0..1); returns true when its button was pressed.
    /// </summary>
    public bool DrawPopover(Vector2 origin, float completeness)
    {
        Rect area = PopoverRect(origin, completeness);
        GUI.Box(area, string.Empty, "boxtoolbar");

        float buttonSize = GUISpec.Current.PopoverButtonSize * completeness;
        GUIStyle style = GUI.skin.customStyles[ButtonPopoverMinusStyleIndex];
        bool pressed = ButtonCentredWithSize(area.center, new Vector2(buttonSize, buttonSize), CharacterSymbolMinus, style) && completeness >= 1.0f;
        if (pressed)
        {
            if (RemoveEvent != null)
            {
                RemoveEvent(this, EventArgs.Empty);
            }
        }
        return pressed;
    }

    /// <summary>
    /// The area of the popover: above the point pressed, so that the finger does not cover it (below it near the top).
    /// </summary>
    public Rect PopoverRect(Vector2 origin, float completeness)
    {
        float size = GUISpec.Current.PopoverToolbarHeight * completeness;
        float gap = GUISpec.Current.PopoverToolbarHeight * 0.5f;
        float left = Mathf.Clamp(origin.x - size * 0.5f, 0.0f, Mathf.Max(0.0f, Screen.width - size));
        float top = origin.y - gap - size;
        if (top < 0.0f)
        {
            top = origin.y + gap;
        }
        return new Rect(left, top, size, size);
    }
}
