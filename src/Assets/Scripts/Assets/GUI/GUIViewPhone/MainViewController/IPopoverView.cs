/*
 * Base for popovers that grow out of a screen point. Subclasses draw through DrawPopover, and
 * PopoverRect gives the rectangle for a given animation progress. The rectangle is interpolated
 * from a zero-size rect at the origin to a square of side PopoverToolbarHeight placed near the
 * origin and kept within the screen margins.
 */
using UnityEngine;
using TorvaTia;

public abstract class PopoverView : TorvaTia.IPopoverView
{
    public abstract bool DrawPopover(Vector2 origin, float completeness);

    public Rect PopoverRect(Vector2 origin, float completeness)
    {
        float lowerBound = origin.x - (GUISpec.Current.PopoverToolbarHeight * 0.5f);
        float leftBound = GUISpec.Current.LabelVerticalMargin;
        float rightBound = Screen.width - (GUISpec.Current.PopoverToolbarHeight + GUISpec.Current.LabelVerticalMargin);
        float lowerCheck = origin.y - GUISpec.Current.PopoverToolbarHeight - (GUISpec.Current.ToolbarHeight * 0.5f);
        float limit = GUISpec.Current.ToolbarHeight + GUISpec.Current.LabelVerticalMargin;

        float horizontalLimited;
        float verticalLimited;

        // If the square above the origin would come too close to the top toolbar, it is pinned
        // just below it and moved beside the origin. It goes to the left when that clears the left
        // margin, and to the right otherwise.
        if (lowerCheck < limit)
        {
            verticalLimited = limit;
            float leftCheck = origin.x - GUISpec.Current.PopoverToolbarHeight - (GUISpec.Current.ToolbarHeight * 0.5f);
            float rightCheck = origin.x + (GUISpec.Current.ToolbarHeight * 0.5f);
            if (leftCheck > leftBound)
            {
                horizontalLimited = leftCheck;
            }
            else
            {
                horizontalLimited = rightCheck;
            }
        }
        else
        {
            verticalLimited = lowerCheck;

            // Otherwise the square sits above the origin, centred on origin.x and clamped between
            // the left margin and the screen width minus its side and margin.
            if (lowerBound < leftBound)
            {
                horizontalLimited = leftBound;
            }
            else if (lowerBound > rightBound)
            {
                horizontalLimited = rightBound;
            }
            else
            {
                horizontalLimited = lowerBound;
            }
        }

        Vector4 smalls = new Vector4(origin.x, origin.y, 0f, 0f);
        Vector4 bigs = new Vector4(horizontalLimited, verticalLimited, GUISpec.Current.PopoverToolbarHeight, GUISpec.Current.PopoverToolbarHeight);

        // Vector4.Lerp clamps completeness to the 0 to 1 range. At 0 the result is a zero rect at
        // the origin, at 1 the final square, and at 0.5 a rect halfway in both position and size.
        Vector4 ground = Vector4.Lerp(smalls, bigs, completeness);
        return new Rect(ground.x, ground.y, ground.z, ground.w);
    }
}
