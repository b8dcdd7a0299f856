/*
 * Draws a popover, or gives its rect, from an origin and a completeness value.
 */
using UnityEngine;

namespace TorvaTia
{
    public interface IPopoverView
    {
        bool DrawPopover(Vector2 origin, float completeness);
        Rect PopoverRect(Vector2 origin, float completeness);
    }
}
