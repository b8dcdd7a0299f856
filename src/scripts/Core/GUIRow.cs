/*
 * Page rows that compute their height for a given width in DetermineLayout and then draw at a
 * given top in Draw, so a caller can stack rows by summing heights. Height starts at 0 until a
 * layout pass sets it.
 */
using UnityEngine;

public class GUIRow
{
    protected GUIMaker guiMaker;

    public GUIRow(GUIMaker guiMaker)
    {
        Height = 0;
        this.guiMaker = guiMaker;
    }

    public float Height { get; protected set; }

    /// <summary>
    /// Must run before Draw, because subclasses store the sizes Draw uses here.
    /// </summary>
    public virtual void DetermineLayout(float maxWidth) { }

    public virtual void Draw(float topOfRow) { }
}

public class GUIRowSpacer : GUIRow
{
    public GUIRowSpacer(GUIMaker guiMaker) : base(guiMaker)
    {
    }

    public override void DetermineLayout(float maxWidth)
    {
        Height = TorvaTia.GUISpec.Current.LabelVerticalMargin;
    }
}

public class GUIRowTextLeftAligned : GUIRow
{
    private GUIContent textContent;
    private Vector2 textSize;

    public GUIRowTextLeftAligned(GUIMaker guiMaker, string text) : base(guiMaker)
    {
        textContent = guiMaker.ContentForPageLabel(text);
    }

    public override void DetermineLayout(float maxWidth)
    {
        textSize = guiMaker.LabelAlignedLeftSize(textContent, 0, maxWidth);
        // The row height is the text height minus the vertical margin, so the next row starts that
        // far up into the measured text box.
        Height = textSize.y - TorvaTia.GUISpec.Current.LabelVerticalMargin;
    }

    public override void Draw(float topOfRow)
    {
        // Drawn at x 0 with the size from the last DetermineLayout; before any layout pass the
        // size is zero.
        guiMaker.DrawLabelAlignedTopLeft(textContent, 0, topOfRow, textSize);
    }
}
