/*
 * Lets the user browse maps, grouped into collections, as a scrolling grid of square thumbnails.
 * The grid is drawn by a TexturedCollectionScrollView built over the maps collection. Toolbar
 * actions save the grid's scroll position before raising their events. Picking a thumbnail raises
 * ReplaceMapEvent with the map's ID, offset, size and an escaped name. The maps collection's
 * texture cache is sized to about one screen of thumbnails while the view is in use. It is cut
 * down to a single texture once the view has transitioned out.
 */
using LibDrawing;
using System;
using UnityEngine;
using TorvaTia;
using ZalraDor;

/// <summary>
/// The view used to browse the maps.
/// </summary>
public class MapsView : GUIView, IMapsView
{
    private const string FooterText = "Maps by";
    private const string FooterLinkText = "DramaScape";
    private const string FooterLinkDestination = "http://dramascape.net";
    /// <summary>
    /// Key under which the collection view saves and restores its scroll position.
    /// </summary>
    private const string ScrollPositionKey = "MapsScroll";

    private string headerText;
    private IAssetCollections<MapAsset> maps;
    private TexturedCollectionScrollView mapCollectionsView;

    public event GUIEventHandler BackEvent;
    public event RectEventHandler NewMapEvent;
    public event ReplaceMapHandler ReplaceMapEvent;

    public MapsView(IAssetCollections<MapAsset> maps)
    {
        this.maps = maps;
        // Uses a rich-text colour tag and the device's map size limit, so the hint matches what
        // this device handles well.
        headerText = "<color=#402e22> Maps that are " + DeviceSpec.Current.MapSize + " x " + DeviceSpec.Current.MapSize + " px or smaller look better.</color>";
        mapCollectionsView = new TexturedCollectionScrollView(this.maps, backgroundTexture, OnMapSelected, headerText, FooterText, ScrollPositionKey, FooterLinkText, FooterLinkDestination);

        // Roughly how many square thumbnails fit on screen; for example 1080 by 1920 with 270
        // thumbnails gives 4 × 1920 / 270 ≈ 28.4, floored to 28.
        int numItemsToCache = Mathf.FloorToInt(Screen.width / GUISpec.Current.ThumbnailDisplaySize 
            * Screen.height / GUISpec.Current.ThumbnailDisplaySize);
        maps.MaxTexturesInCache = numItemsToCache;

        SafeDebug.Log("Map collections count: " + maps.Count);
        // Guards the per-collection log so an empty set of collections is never indexed.
        if (maps.Count > 0)
        {
            SafeDebug.Log("Maps in collection 0: " + maps.ItemsInCollection(0));
        }
    }

    /// <summary>
    /// Passes the interaction flag on to the grid, so it also stops reacting to presses while
    /// interaction is disabled.
    /// </summary>
    public override bool UserInteractionEnabled
    {
        set 
        {
            base.UserInteractionEnabled = value;
			mapCollectionsView.UserInteractionIsEnabled = value;
        }
    }

    public override void OnGUI()
    {
        base.OnGUI();

        DrawViewWithTopToolbar("Maps");
        if (ButtonToolbarBack() || ButtonAndroidBack())
        {
            if (BackEvent != null)
            {
                // The scroll position is saved only when a handler is subscribed, just before the
                // view is left.
                mapCollectionsView.SaveScrollPosition();
                BackEvent(this, EventArgs.Empty);
            }
        }

        // new map
        bool wantNewMap =ButtonToolbarSymbolFromRight(0, "\uF067");
        if (wantNewMap == true)
        {
            if (NewMapEvent != null)
            {
                mapCollectionsView.SaveScrollPosition();
                // Trims cached textures before handing over to the new-map flow.
                maps.TrimTextureCache();

                Rect button0 = PositionButtonToolbarFromRight(0);
                // Passes the rectangle of the button that was pressed to the handler.
                NewMapEvent(this, new RectEventArgs(button0));
            }
        }

        // Runs before the grid is drawn each pass; PressedOnEditableMap asks the same grid about
        // presses.
        mapCollectionsView.PreparePressToTest();
        Rect viewport = new Rect(viewOrigin.x, viewOrigin.y + GUISpec.Current.ToolbarHeight, Screen.width, Screen.height - GUISpec.Current.ToolbarHeight);
        // Map cells are square: the thumbnail size is used for both width and height.
        mapCollectionsView.OnGUI(viewport, GUISpec.Current.ThumbnailDisplaySize, GUISpec.Current.ThumbnailDisplaySize);
    }

    public bool PressedOnEditableMap(out int group, out int item)
    {
        // Group and item come straight from the grid's press test.
        return mapCollectionsView.PressedOnEditableAsset(out group, out item);
    }

    public override void Update()
    {
        base.Update();
        mapCollectionsView.Update();
    }

    /// <summary>
    /// Selection callback from the grid; ItemInCollection takes the item first and then the group.
    /// </summary>
    private void OnMapSelected(int group, int item)
    {
        ZalraDor.SafeDebug.Log("OnMapSelected, group: " + group + ", item: " + item);
        if (ReplaceMapEvent != null)
        {
            MapAsset selectedMap = maps.ItemInCollection(item, group);
            mapCollectionsView.SaveScrollPosition();
            string friendlyName = selectedMap.FriendlyName;
            string unescaped = new Sanitizer().UnescapeUserInput(friendlyName);
            string newMapReadyToEscape = unescaped;
            // The stored name is unescaped and then URI-escaped, so for example a space in the
            // name becomes %20 in the event.
            string escaped = System.Uri.EscapeDataString(newMapReadyToEscape);

            ReplaceMapEvent(this, new ReplaceMapEventArgs(selectedMap.AssetID,
                selectedMap.OffsetInSquares, selectedMap.SizeInSquares, escaped));
        }
    }

    protected override void OnFinishedTransitionOut()
    {
        // Shrinks the cache to one texture and trims it, releasing thumbnails once the view is off
        // screen, before the base handling runs.
        maps.MaxTexturesInCache = 1;
        maps.TrimTextureCache();
        base.OnFinishedTransitionOut();
    }
}
