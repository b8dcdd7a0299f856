/*
 * Carries out tabletop operations on a TabletopControllerState passed into each call. Miniatures,
 * the map, gridlines and the fog-of-war tree live on state.Tabletop, while texture streaming lives
 * on state.SceneTextureLoader. Most methods forward to those objects, adding settings checks such
 * as snap-to-grid or minis facing the camera. ReplaceMapAsync routes its completion through the
 * main-thread task queue, and Update advances the texture loader each frame unless textures are
 * marked clear.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalraDor;

public class TabletopControllerInternal
{
	#region Events.
	/// <summary>
	/// Raised by Remove with the miniature's Guid before it leaves the texture loader and tabletop.
	/// </summary>
	public event System.Action<System.Guid> MiniatureWillBeRemoved;
    #endregion // Events.

    #region Constructor.
    public TabletopControllerInternal(TabletopControllerState state)
    {
    }
    #endregion // Constructor.

    #region Methods.
    /// <summary>
    /// Registers the mini on the tabletop and with the texture loader; only a mini whose IsMine is
    /// true starts moving to its nearest snap location here.
    /// </summary>
    public void AddMiniature(IMiniature mini, TabletopControllerState state)
    {
        state.Tabletop.AddMiniature(mini);
        SafeDebug.Log(SafeDebug.eRichTextColour.orange, "TabletopControllerInternal.AddMiniature() adding to SceneTextureLoader.");
        state.SceneTextureLoader.Add(mini);
        if (mini.IsMine)
        {
            StartMovingMiniToNearestSnapLocation(mini);
        }
    }

    /// <summary>
    /// Detaches the texture loader from the current map by passing null before clearing the map and
    /// fog-of-war tree, then shows the blank map.
    /// </summary>
    public void ClearMapEntirely(TabletopControllerState state)
    {
        state.SceneTextureLoader.ReplaceMap(null);
        state.Tabletop.ClearMap();
        state.Tabletop.FogOfWarTree.Clear();
        state.Tabletop.SetMapToBlank();
    }

    /// <summary>
    /// Snapping after a move happens only when the SnapToGrid setting is on; otherwise the mini
    /// stays where the move left it.
    /// </summary>
    public void EndMove(IMiniature mini, TabletopControllerState state)
    {
        if (state.Settings.SnapToGrid)
        {
            StartMovingMiniToNearestSnapLocation(mini);
        }
    }

    public void FaceMinisTowardCameraIfNeeded(TabletopControllerState state)
    {
        if (state.Settings.MinisFaceCamera)
        {
            state.Tabletop.FaceMinisTowardCamera();
        }
    }

    /// <summary>
    /// True when at least one fog-of-war square is not hidden, the negation of the tree's
    /// AllHidden.
    /// </summary>
    public bool FogOfWarAGridIsVisible(TabletopControllerState state)
    {
        SafeDebug.Log(SafeDebug.eRichTextColour.normal, "TabletopControllerInternal.FogOfWarAGridIsVisible() AllHidden: " + state.Tabletop.FogOfWarTree.AllHidden);
        bool visible = !state.Tabletop.FogOfWarTree.AllHidden;
        return visible;
    }

    public bool FogOfWarGridIsVisible(Vector3 position, TabletopControllerState state)
    {
        bool visible = state.Tabletop.FogOfWarTree.PositionIsVisible(position);
        return visible;
    }

    public void FogOfWarHideAll(System.Action onComplete, TabletopControllerState state)
    {
        state.Tabletop.FogOfWarTree.SetVisibilityAllAsync(false, onComplete);
    }

    /// <summary>
    /// Wraps onComplete to log first; the wrapper calls it without a null check, so callers must
    /// pass a delegate.
    /// </summary>
    public void FogOfWarHideGrid(Vector3 position, bool optimizeImmediately, System.Action onComplete, TabletopControllerState state)
    {
        SafeDebug.Log("TabletopControllerInternal.FogOfWarHideGridAsync(" + position + ",)");
        
        state.Tabletop.FogOfWarTree.SetVisibilityAsync(position, false, optimizeImmediately, () =>
            {
                SafeDebug.Log("TabletopControllerInternal.FogOfWarHideGrid() completed.");
                onComplete();
            });
    }

    public void FogOfWarOptimizeAsync(System.Action onComplete, TabletopControllerState state)
    {
        state.Tabletop.FogOfWarTree.OptimizeDirtyAsync(onComplete);
    }

    public void FogOfWarRevealAll(System.Action onComplete, TabletopControllerState state)
    {
        state.Tabletop.FogOfWarTree.SetVisibilityAllAsync(true, onComplete);
    }

    public void FogOfWarRevealArea(Rect area, bool optimizeImmediately, System.Action onComplete, TabletopControllerState state)
    {
        state.Tabletop.FogOfWarTree.SetVisibleAsync(area, optimizeImmediately, onComplete);
    }

    public void FogOfWarRevealGrid(Vector3 position, bool optimizeImmediately, System.Action onComplete, TabletopControllerState state)
    {
        state.Tabletop.FogOfWarTree.SetVisibilityAsync(position, true, optimizeImmediately, onComplete);
    }

    public void GetMiniatures(System.Action<List<IMiniature>> gotMiniatures, TabletopControllerState state)
    {
        gotMiniatures(state.Tabletop.Miniatures);
    }

    /// <summary>
    /// Builds one SerializableBoardPiece per miniature, in list order, with the list presized to
    /// the count; an empty tabletop yields an empty list.
    /// </summary>
    public void GetSerializableMiniaturesList(System.Action<List<SerializableBoardPiece>> gotMiniatures, TabletopControllerState state)
    {
        List<IMiniature> miniatures = state.Tabletop.Miniatures;
        List<SerializableBoardPiece> serializableMiniatures = new List<SerializableBoardPiece>(miniatures.Count);
        foreach (IMiniature mini in miniatures)
        {
            serializableMiniatures.Add(new SerializableBoardPiece(mini));
        }
        gotMiniatures(serializableMiniatures);
    }

    public void GetSerializableTabletop(System.Action<SerializableTabletop> onComplete, TabletopControllerState state)
    {
        state.Tabletop.GetSerializableCopyAsync(onComplete);
    }

    public void GetOrphanedMinis(System.Action<List<IMiniature>> gotMiniatures, TabletopControllerState state)
    {
        gotMiniatures(state.Tabletop.OrphanedMinis());
    }

    public bool IsTopDownView(TabletopControllerState state)
    {
        return state.Tabletop.IsTopDownView;
    }
    
	/// <summary>
	/// Acts once after textures were marked clear: it resets the flag, so Update resumes texture
	/// loading, and puts the blank map back.
	/// </summary>
	public void LoadTextures(TabletopControllerState state)
    {
        if (state.TexturesAreClear)
        {
            state.TexturesAreClear = false;
            state.Tabletop.SetMapToBlank();
        }
    }

    public void MiniatureExistsAsync(int photonViewID, System.Action<bool> onExists, TabletopControllerState state)
    {
        MiniatureBehaviour mini = null;
        bool longUnused = state.Tabletop.TryGetMiniature(photonViewID, out mini);
        onExists.Invoke(longUnused);
    }

    /// <summary>
    /// Faces the piece's root object toward the camera, and does so only when MinisFaceCamera is
    /// set.
    /// </summary>
    public void MoveTo(IMiniature mini, Vector3 location, TabletopControllerState state)
    {
        if (state.Settings.MinisFaceCamera)
        {
            state.Tabletop.FaceMiniTowardCamera(mini.transform.root.gameObject);
        }
    }

    /// <summary>
    /// Comparing with ShowGridPrev means the fog-of-war tree is re-gridded only when the setting
    /// actually changes, not on every notification.
    /// </summary>
    public void OnShowGridChanged(bool showGrid, TabletopControllerState state)
    {
        if (state.ShowGridPrev != showGrid)
        {
            state.ShowGridPrev = showGrid;
            state.Tabletop.FogOfWarTree.SetGridded(showGrid);
        }
    }

    /// <summary>
    /// Records the args and updates map info and camera limits. It then rebuilds the fog-of-war
    /// tree over the map's integer bounds with a loading texture. The loader switches to the new
    /// map, and the caller is notified, only once that rebuild reports completion.
    /// </summary>
    public void ReplaceMapAsync(ReplaceMapEventArgs args, bool showExtents, TabletopControllerState state, System.Action onComplete)
    {
        SafeDebug.Log("TabletopControllerInternal.ReplaceMap()");

        state.MapArgs = args;
        state.Tabletop.ReplaceMapInfo(args);
        state.CameraController.SetLimits(args.Size, args.Offset);
        if (showExtents)
        {
            state.CameraController.ShowMapExtents();
        }

        // Bounds are the square of side Size centred on Offset; e.g. Size 10 and Offset (0.5, 0)
        // give x from -4.5 to 5.5 and y from -5 to 5.
        float minX = (-args.Size*0.5f) + args.Offset.x;
        float maxX = (args.Size*0.5f) + args.Offset.x;
        float minY = (-args.Size * 0.5f) + args.Offset.y;
        float maxY = (args.Size * 0.5f) + args.Offset.y;

        // Rounding inward keeps only whole units inside the map, so the example becomes x -4..5
        // and y -5..5 before the int casts.
        minX = Mathf.Ceil(minX);
        maxX = Mathf.Floor(maxX);
        minY = Mathf.Ceil(minY);
        maxY = Mathf.Floor(maxY);
        Texture2D loadingTexture = Resources.Load("Maps/Default/parchmentForLoadingMap") as Texture2D;
        
        state.Tabletop.FogOfWarTree.NewMapAsync(
            (int) minX,
            (int) minY,
            (int) maxX,
            (int) maxY,
            loadingTexture,
            () => {
			    Debug.Log("TabletopControllerInternal.ReplaceMapAsync() FogOfWarTree.NewMapAsync() returned complete.");
                state.IsClear = false;
                state.SceneTextureLoader.ReplaceMap(args);
                // Queued rather than called directly, matching the queue's role of carrying work
                // produced outside the main thread onto it.
                state.MainThreadTasksQueue.Enqueue(onComplete);
        });
        
    }

    public void RenderIsTopDownAsync(System.Action<bool> onIsTopDown, TabletopControllerState state)
    {
    }

    /// <summary>
    /// The event fires first, while the mini is still on the tabletop and in the texture loader, so
    /// handlers can still reach it by its Guid.
    /// </summary>
    public void Remove(IMiniature mini, TabletopControllerState state)
    {
        System.Guid id = mini.Guid;
        if (MiniatureWillBeRemoved!=null)
        {
            MiniatureWillBeRemoved(id);
        }
        state.SceneTextureLoader.Remove(mini);
        state.Tabletop.RemoveMiniature(mini);
    }

    public void RemoveMiniature(int viewID, TabletopControllerState state)
    {
        IMiniature mini;
        if (state.Tabletop.TryGetMiniature(viewID, out mini))
        {
            Remove(mini,state);
        }
    }

    public void SetClear(bool isClear, TabletopControllerState state)
    {
        state.Tabletop.IsClear = isClear;
    }

    /// <summary>
    /// Applies the gridlines unconditionally, without consulting or updating ShowGridPrev.
    /// </summary>
    public void ShowGridlines(bool showGridlines, TabletopControllerState state)
    {
        state.Tabletop.FogOfWarTree.SetGridded(showGridlines);
    }

    public void SerializeAsync(bool overrideToUseForegroundProcessing, System.Action<string> onComplete, TabletopControllerState state)
    {
        state.Tabletop.SerializeAsync(overrideToUseForegroundProcessing, onComplete);
    }

    public void SetMapTexture(Texture2D mapTexture, TabletopControllerState state)
    {
        state.Tabletop.SetMapTexture(mapTexture);
    }

    public void SetMapToBlank(TabletopControllerState state)
    {
        state.Tabletop.SetMapToBlank();
    }

    public void StartMovingMiniToNearestSnapLocation(IMiniature mini)
    {
        mini.StartMovingTowardNearestSnapLocation();
    }

    public bool TryGetLabelledObject(System.Guid guid, out ILabelledObject labelledObject, TabletopControllerState state)
    {
        IMiniature mini = null;
        bool retVal = state.Tabletop.TryGetMiniature(guid, out mini);
        labelledObject = mini;
        return retVal;
    }

    public bool TryGetMiniature(System.Guid guid, out IMiniature mini, TabletopControllerState state)
    {
        bool found = state.Tabletop.TryGetMiniature(guid, out mini);
        return found;
    }

    public bool TryGetMiniature(int viewID, out IMiniature mini, TabletopControllerState state)
    {
        bool found = state.Tabletop.TryGetMiniature(viewID, out mini);
        return found;
    }

    /// <summary>
    /// state.SceneTextureLoader is replaced by whatever its Update returns, so the loader object
    /// can change between frames and callers should read it from state each time.
    /// </summary>
    public void Update(TabletopControllerState state)
    {
        // Update texture loading and deloading.
        if (!state.TexturesAreClear)
        {
            state.SceneTextureLoader = state.SceneTextureLoader.Update();
            FaceMinisTowardCameraIfNeeded(state);
        }
    }
    #endregion // Methods.
}
