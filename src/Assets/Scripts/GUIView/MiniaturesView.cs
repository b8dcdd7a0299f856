/*
 * Lets the user browse miniature portraits as a scrolling grid of tall thumbnails, with a credits
 * text as the footer. Toolbar actions save the scroll position before raising their events.
 * Picking a portrait raises AddBoardPieceEvent, but only while user interaction is enabled. The
 * texture cache is sized to about one screen of cells plus an extra row, and reduced to one
 * texture after the view transitions out.
 */
using System;
using UnityEngine;
using TorvaTia;
using ZalraDor;

/// <summary>
/// The view used to browse the miniatures.
/// </summary>
public class MiniaturesView : GUIView, IMiniaturesView, IPoppedOverView
{
    /// <summary>
    /// Footer text shown under the grid; the newline characters split it into a heading and a list.
    /// </summary>
    private const string PortraitCredits = "Miniature Portraits\n\nAvery Holt, Corin Blake, Dana Frost, Elliot Marsh, Finley Grove, Harper Quinn, Jordan Vale, Kendall Reed, Logan Pike, Morgan Ashby, Parker Lowe & Reese Calder";
    /// <summary>
    /// Key under which the grid saves and restores its scroll position.
    /// </summary>
    private const string ScrollPositionKey = "MiniaturesScroll";

    private IAssetCollections<PortraitAsset> miniatures;
    private TexturedCollectionScrollView miniCollectionsView;

    public event AddBoardPieceHandler AddBoardPieceEvent;
    public event RectEventHandler NewMiniatureEvent;
    public event GUIEventHandler BackEvent;

    public MiniaturesView(IAssetCollections<PortraitAsset> miniatures)
    {
        this.miniatures = miniatures;
        int numItemsPerRow = Mathf.FloorToInt(Screen.width / GUISpec.Current.ThumbnailDisplaySize);
        // The extra row covers a partly visible row while scrolling; e.g. 1920 high, toolbar 100,
        // thumbnail 270, name 30 gives 1 + ceil(1820 / 300) = 1 + 7 = 8 rows.
        int numRowsVisible = 1 + Mathf.CeilToInt((Screen.height - GUISpec.Current.ToolbarHeight) / (GUISpec.Current.ThumbnailDisplaySize + GUISpec.Current.ThumbnailNameSize.y));
        // With 1080 width and 270 thumbnails that is 4 per row × 8 rows = 32 textures cached.
        int numItemsToCache = numItemsPerRow * numRowsVisible;
        miniatures.MaxTexturesInCache = numItemsToCache;

        // Empty header and empty footer link text and destination, so the only text around the
        // grid is the credits footer.
        miniCollectionsView = new TexturedCollectionScrollView(miniatures, backgroundTexture, OnMiniSelected, string.Empty, PortraitCredits, ScrollPositionKey, string.Empty, string.Empty);
    }

    /// <summary>
    /// Passes the interaction flag on to the grid so presses are ignored while interaction is
    /// disabled.
    /// </summary>
    public override bool UserInteractionEnabled
    {
        set 
        {
            base.UserInteractionEnabled = value;
			miniCollectionsView.UserInteractionIsEnabled = value;
        }
    }

    public override void OnGUI()
    {
        base.OnGUI();

        DrawViewWithTopToolbar("Miniatures");
        if (ButtonToolbarBack() || ButtonAndroidBack())
        {
            if (BackEvent != null)
            {
                // The scroll position is saved only when a handler is subscribed.
                miniCollectionsView.SaveScrollPosition();
                BackEvent(this, EventArgs.Empty);
            }
        }

        // new miniature
        bool wantNewMiniature = ButtonToolbarSymbolFromRight(0, "\uF067");
        if (wantNewMiniature == true)
        {
            if (NewMiniatureEvent != null)
            {
                // Cached textures are trimmed before the new-miniature flow takes over.
                miniCollectionsView.SaveScrollPosition();
                miniatures.TrimTextureCache();

                Rect button0 = PositionButtonToolbarFromRight(0);
                NewMiniatureEvent(this, new RectEventArgs(button0));
            }
        }

        miniCollectionsView.PreparePressToTest();
        Rect viewport = new Rect(viewOrigin.x, viewOrigin.y + GUISpec.Current.ToolbarHeight, Screen.width, Screen.height - GUISpec.Current.ToolbarHeight);
        // Miniature cells use the tall width with the standard thumbnail height, unlike the square
        // map cells.
        miniCollectionsView.OnGUI(viewport, GUISpec.Current.ThumbnailDisplayTallWidth, GUISpec.Current.ThumbnailDisplaySize);
    }

    public override void Update()
    {
        base.Update();
        miniCollectionsView.Update();
    }

    #region Helper Methods

    private void OnMiniSelected(int group, int item)
    {
        // Also checks the interaction flag, so selections made while interaction is disabled raise
        // nothing.
        if (userInteractionEnabled == true && AddBoardPieceEvent != null)
        {
            miniCollectionsView.SaveScrollPosition();

            // Arguments go item first, then group.
            PortraitAsset selectedMiniature = miniatures.ItemInCollection(item, group);
            SafeDebug.Log("Selected mini: " + selectedMiniature.AssetID.ToString());

            string friendlyName = selectedMiniature.FriendlyName;
            string unescaped = new Sanitizer().UnescapeUserInput(friendlyName);
            string newPieceReadyToEscape = unescaped;
            // The name is unescaped and then URI-escaped before going into the event arguments.
            string escaped = System.Uri.EscapeDataString(newPieceReadyToEscape);

            // New pieces are always added visible and unlocked, with the portrait's size category
            // and preferred form factor.
            AddBoardPieceEvent(this, new AddBoardPieceEventArgs(selectedMiniature.AssetID,
                selectedMiniature.SizeCategory, selectedMiniature.PreferredFormFactor, escaped,
                invisible: false, locked: false));
        }
    }

    public bool PressedOnEditableMini(out int group, out int item)
    {
        return miniCollectionsView.PressedOnEditableAsset(out group, out item);
    }

    /// <summary>
    /// Frees all but one cached texture once the view is off screen, before the base handling runs.
    /// </summary>
    protected override void OnFinishedTransitionOut()
    {
        miniatures.MaxTexturesInCache = 1;
        SafeDebug.Log("Miniatures texture cache size set to 1.");
        miniatures.TrimTextureCache();
        base.OnFinishedTransitionOut();
    }

    #endregion
}
