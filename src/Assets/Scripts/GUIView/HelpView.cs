/*
 * Shows a scrollable help page of video links. The constructor builds a fixed list of rows: an
 * instruction label, section headings, a spacer, and link rows that call the controller's video
 * callbacks. Each row is drawn below the previous one, in the order it was added. Layout and
 * drawing are separate passes. DetermineGUILayout gives every row its height at the usable width
 * and adds the heights up into the scroll content height. DrawGUI then stacks the rows inside the
 * scroll view using those heights, so OnGUI runs the layout check before drawing. Update passes
 * each frame on to the scroll view.
 */
using System.Collections.Generic;
using UnityEngine;
using TorvaTia;
using ZalraDor;

public class HelpView : BackViewVisualOnly
{
    #region Row Classes

    /// <summary>
    /// Centred explanatory label at the top of the page.
    /// </summary>
    private class InstructionsRow : GUIRow
    {
        private const string Text = "Tap the link below to see the help video.";
        private GUIContent instructionsContent;
        private Vector2 instructionsSize;
        private float left;


        public InstructionsRow(GUIMaker guiMaker) : base(guiMaker)
        {
            instructionsContent = guiMaker.ContentForPageLabel(Text);
        }


        public override void DetermineLayout(float maxWidth)
        {
            // Works out the centred x position into left along with the size; Draw reuses both, so
            // it depends on DetermineLayout having run first.
            instructionsSize = guiMaker.LabelAlignedCentreSize(instructionsContent, maxWidth, out left);
            Height = instructionsSize.y;
        }


        public override void Draw(float topOfRow)
        {
            guiMaker.DrawLabelAlignedCentre(instructionsContent, left, topOfRow, instructionsSize);
        }
    }


    /// <summary>
    /// Left-aligned link button that runs the supplied callback when tapped.
    /// </summary>
    private class VideoLinkRow : GUIRow
    {
        private GUIContent content;
        private float left;
        /// <summary>
        /// Extra indentation added to the standard label margin; every caller here passes the
        /// margin itself, so links start at twice the margin.
        /// </summary>
        private float leftInset;
        private Vector2 linkSize;
        private System.Action openUrl;


        public VideoLinkRow(GUIMaker guiMaker, string title, System.Action openUrl, float leftInset) : base(guiMaker)
        {
            content = guiMaker.ContentForPageLabel(title);
            this.leftInset = leftInset;
            this.openUrl = openUrl;
        }

        public override void DetermineLayout(float maxWidth)
        {
            // row height
            left = GUISpec.Current.LabelHorizontalMargin + leftInset;
            // The link's size depends on where it starts, because the space left is maxWidth
            // measured from left.
            linkSize = guiMaker.ButtonLinkAlignedLeftSize(content, left, maxWidth);
            Height = linkSize.y;
        }


        public override void Draw(float topOfRow)
        {
            // The button returns true only on the GUI pass in which it is clicked, so the callback
            // runs once per tap.
            if (guiMaker.ButtonLinkAlignedLeftWithSize(content, left, topOfRow, linkSize))
            {
                openUrl();
            }
        }
    }

    #endregion


    /// <summary>
    /// Total content height given to the scroll view; DetermineGUILayout recalculates it from zero
    /// each time.
    /// </summary>
    private float scrollViewInternalHeight;
    private List<GUIRow> rows;
    private GUIMaker guiMaker;
    private PhysicsVerticalScrollView scrollView;


    public HelpView(IHelpViewController viewController)
        : base(viewController)
    {
        guiMaker = new GUIMaker();
        scrollView = new PhysicsVerticalScrollView();
        rows = new List<GUIRow>();

        rows.Add(new InstructionsRow(guiMaker));

        rows.Add(new GUIRowTextLeftAligned(guiMaker, "Maps"));
        rows.Add(new VideoLinkRow(guiMaker, "Changing maps", viewController.OnShowChangingMapsVideo,
            GUISpec.Current.LabelHorizontalMargin));
        rows.Add(new VideoLinkRow(guiMaker, "Importing your own map",
            viewController.OnShowImportingAMapVideo, GUISpec.Current.LabelHorizontalMargin));
        rows.Add(new VideoLinkRow(guiMaker, "Top down view", viewController.OnShowTopDownViewVideo,
            GUISpec.Current.LabelHorizontalMargin));

        rows.Add(new GUIRowSpacer(guiMaker));

        rows.Add(new GUIRowTextLeftAligned(guiMaker, "Miniatures"));
        rows.Add(new VideoLinkRow(guiMaker, "Adding a miniature to the tabletop",
            viewController.OnShowAddAMiniatureToTheMapVideo, GUISpec.Current.LabelHorizontalMargin));
        rows.Add(new VideoLinkRow(guiMaker, "Importing your own miniature",
            viewController.OnShowImportingAMiniatureVideo, GUISpec.Current.LabelHorizontalMargin));
        rows.Add(new VideoLinkRow(guiMaker, "Remove a miniature from the tabletop",
            viewController.OnShowRemoveAMiniatureFromTabletopVideo, GUISpec.Current.LabelHorizontalMargin));
        rows.Add(new VideoLinkRow(guiMaker, "Snap to Grid", viewController.OnShowSnapToGridVideo,
            GUISpec.Current.LabelHorizontalMargin));
    }


    public override void Update()
    {
        base.Update();
        scrollView.Update();
    }

    public override void OnGUI()
    {
        base.OnGUI();

        DrawToolbarTitle("Help", false);

        DetermineGUILayoutIfNeeded();
        DrawGUI();
    }


    #region Helper Methods

    protected override void DetermineGUILayout()
    {
        // Determine rows anchors and sizes
        scrollViewInternalHeight = 0f;
        // Leaves room for the vertical scrollbar so rows are not drawn under it; DrawGUI uses the
        // same width for the content rect.
        var width = (Screen.width - GUI.skin.verticalScrollbar.fixedWidth);
        foreach (var row in rows)
        {
            row.DetermineLayout(width);
            scrollViewInternalHeight += row.Height;
        }

        // Keeps the content at least as tall as the area below the toolbar, e.g. rows totalling
        // 600 on a 1000-high screen with a 100 toolbar give 900.
        scrollViewInternalHeight = Mathf.Max(scrollViewInternalHeight, Screen.height - GUISpec.Current.ToolbarHeight);
    }

    private void DrawGUI()
    {
        // The viewport fills the screen below the toolbar, offset by viewOrigin.
        var rect = new Rect(viewOrigin.x, viewOrigin.y + GUISpec.Current.ToolbarHeight, Screen.width,
            Screen.height - GUISpec.Current.ToolbarHeight);
        var content = new Rect(0, 0, Screen.width - GUI.skin.verticalScrollbar.fixedWidth, scrollViewInternalHeight);
        scrollView.Begin(rect, content);

        // Row tops are relative to the scroll content, each starting where the previous row's
        // height ends.
        var rowTop = 0f;
        foreach (var row in rows)
        {
            row.Draw(rowTop);
            rowTop += row.Height;
        }

        scrollView.End();
    }

    #endregion
}
