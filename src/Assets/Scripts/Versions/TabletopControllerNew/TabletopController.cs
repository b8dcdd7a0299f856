/*
 * Fronts the tabletop for callers. Nearly every public call forwards to a
 * TabletopControllerInternal together with the one TabletopControllerState that the constructor
 * builds and shares with it. The constructor wires the scene texture loader into that state and
 * re-raises the internal MiniatureWillBeRemoved event. It also forwards show-grid setting changes.
 * AddMiniatureAsync, RemoveAsync, RemoveMiniatureAsync and FogOfWarAGridIsVisibleAsync finish and
 * call back before returning, while other Async methods pass their callback inward. ClearTextures
 * and LoadTexturesAsync pair up to free and later re-request map and miniature textures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

public class TabletopController : ITabletopController, ITabletopControllerInfo, ITabletopControllerUpdater, ITabletopSetter, ITabletopLabelledObjects
{
    #region Variables.
    /// <summary>
    /// Built on state and also given state on each call, so both sides work on the same object.
    /// </summary>
    private TabletopControllerInternal tabletopControllerI;
    private TabletopControllerState state;
    #endregion // Variables.

    #region Events.
    /// <summary>
    /// Raised with the new map's asset ID once the internal replacement completes, just before the
    /// caller's onComplete.
    /// </summary>
    public event Action<Guid> MapReplaced;
    /// <summary>
    /// Re-raises the internal controller's event of the same name.
    /// </summary>
    public event Action<Guid> MiniatureWillBeRemoved;
    #endregion // Events.

    #region Constructor.
    public TabletopController(ICameraController cameraController, IMainThreadTasksQueue mainThreadTasksQueue, IAssetCollections<MapAsset> maps, IAssetCollections<PortraitAsset> portraits, ITabletop tabletop, ISubFrameTaskQueue tasks, IStorage storage, IMeshFactory meshFactory, ISettingsInfo settings)
    {
        // The loader receives this before state and tabletopControllerI are assigned, so it must
        // not call back into this controller while it is being constructed.
        ISceneTextureLoader sceneTextureLoader = new DraleVik.SceneTextureLoader(portraits, maps, storage, this, meshFactory);
        state = new TabletopControllerState(cameraController, mainThreadTasksQueue, sceneTextureLoader, settings, tabletop, tasks);
        tabletopControllerI = new TabletopControllerInternal(state);

        // The private handler null-checks the public event at raise time, so subscribers added
        // after construction still receive it.
        tabletopControllerI.MiniatureWillBeRemoved += OnMiniatureWillBeRemoved;
        // The lambda captures this controller's state, so grid toggles change the same state that
        // every other call uses.
        settings.ShowGridChanged += showGrid => tabletopControllerI.OnShowGridChanged(showGrid, state);
    }
    #endregion // Constructor.

    #region Properties.
    public bool DownloadingSceneTextures { get { return state.SceneTextureLoader.Downloading; } }
    /// <summary>
    /// Writes state directly, whereas SetClearAsync routes the change through the internal
    /// controller.
    /// </summary>
    public bool IsClear { get { return state.IsClear; } set { state.IsClear = value; } }
    public bool IsTopDownView { get { return tabletopControllerI.IsTopDownView(state); } }
    public ReplaceMapEventArgs MapArgs { get { return state.Tabletop.MapArgs; } }
    public List<IMiniature> Miniatures { get { return state.Tabletop.Miniatures; } }
    #endregion // Properties.

    #region Methods.
    /// <summary>
    /// Runs synchronously: the miniature is added and onComplete is called on the caller's thread
    /// before this returns.
    /// </summary>
    public void AddMiniatureAsync(IMiniature mini, Action onComplete)
    {
        tabletopControllerI.AddMiniature(mini, state);
        onComplete();
    }

    public void ClearMapEntirely()
    {
        tabletopControllerI.ClearMapEntirely(state);
    }

    /// <summary>
    /// Lets go of the textures of the map and the miniatures (when memory is low and nothing is drawn).
    /// LoadTexturesAsync() brings them back.
    /// </summary>
    public void ClearTextures()
    {
        SafeDebug.Log("TabletopController.ClearTextures()");
        // Set first so that a later LoadTexturesAsync knows the map and miniatures must be
        // requested again.
        state.TexturesAreClear = true;
        state.SceneTextureLoader.Clear();
        state.Tabletop.ClearMapTexture();
        foreach (IMiniature mini in state.Tabletop.Miniatures)
        {
            mini.GetBehaviour().ClearTextures();
        }
    }

    public void EndMoveAsync(IMiniature mini)
    {
        tabletopControllerI.EndMove(mini, state);
    }

    public void FaceMinisTowardCameraIfNecessary()
    {
        tabletopControllerI.FaceMinisTowardCameraIfNeeded(state);
    }

    public void FogOfWarAGridIsVisibleAsync(Action<bool> onGrid)
    {
        onGrid(tabletopControllerI.FogOfWarAGridIsVisible(state));
    }

    public Regions FogOfWarGetVisibleRegions()
    {
        return state.Tabletop.FogOfWarTree.VisibleRegions;
    }

    public bool FogOfWarGridIsVisible(Vector3 position)
    {
        return tabletopControllerI.FogOfWarGridIsVisible(position, state);
    }

    public void FogOfWarHideAllAsync(Action onComplete)
    {
        tabletopControllerI.FogOfWarHideAll(onComplete, state);
    }

    public void FogOfWarHideGridAsync(Vector3 position, bool optimizeImmediately, Action onComplete)
    {
        tabletopControllerI.FogOfWarHideGrid(position, optimizeImmediately, onComplete, state);
    }

    public void FogOfWarOptimizeAsync(Action onComplete)
    {
        tabletopControllerI.FogOfWarOptimizeAsync(onComplete, state);
    }

    public void FogOfWarRevealAllAsync(Action onComplete)
    {
        tabletopControllerI.FogOfWarRevealAll(onComplete, state);
    }

    public void FogOfWarRevealAreaAsync(Rect area, bool optimizeImmediately, Action onComplete)
    {
        tabletopControllerI.FogOfWarRevealArea(area, optimizeImmediately, onComplete, state);
    }

    public void FogOfWarRevealGridAsync(Vector3 position, bool optimizeImmediately, Action onComplete)
    {
        tabletopControllerI.FogOfWarRevealGrid(position, optimizeImmediately, onComplete, state);
    }

    public void GetMiniaturesAsync(Action<List<IMiniature>> gotMiniatures)
    {
        tabletopControllerI.GetMiniatures(gotMiniatures, state);
    }

    public void GetOrphanedMinisAsync(Action<List<IMiniature>> gotMiniatures)
    {
        tabletopControllerI.GetOrphanedMinis(gotMiniatures, state);
    }

    public void GetSerializableMiniaturesListAsync(Action<List<SerializableBoardPiece>> onGotMiniatures)
    {
        tabletopControllerI.GetSerializableMiniaturesList(onGotMiniatures, state);
    }

    public void GetSerializableTabletopAsync(Action<SerializableTabletop> onComplete)
    {
        tabletopControllerI.GetSerializableTabletop(onComplete, state);
    }

    public void LateUpdate()
    {
        // Nothing of the tabletop waits for late update: textures are loaded in Update().
    }

    public void LoadTexturesAsync()
    {
        // Captured before the internal LoadTextures call, so the reload decision rests on the
        // value that ClearTextures left, whatever that call does to the flag.
        bool texturesWereClear = state.TexturesAreClear;
        tabletopControllerI.LoadTextures(state);
        if (texturesWereClear)
        {
            // Load again what ClearTextures() let go of.
            if (state.Tabletop.MapArgs.AssetID != Guid.Empty)
            {
                state.SceneTextureLoader.ReplaceMap(state.Tabletop.MapArgs);
            }
            foreach (IMiniature mini in state.Tabletop.Miniatures)
            {
                // Each miniature on the tabletop is queued with the loader again.
                state.SceneTextureLoader.Add(mini);
            }
        }
    }

    public bool MiniatureExists(int photonViewID)
    {
        IMiniature mini;
        // The photonViewID is looked up as a view ID, and the miniature found is discarded.
        return tabletopControllerI.TryGetMiniature(photonViewID, out mini, state);
    }

    public void MiniatureExistsAsync(int photonViewID, Action<bool> onExists)
    {
        tabletopControllerI.MiniatureExistsAsync(photonViewID, onExists, state);
    }

    public void MoveToAsync(IMiniature mini, Vector3 location)
    {
        // The miniature starts its own move with an empty completion, and the internal controller
        // then records the same target location.
        mini.MoveToAsync(location, this, () => { });
        tabletopControllerI.MoveTo(mini, location, state);
    }

    private void OnMiniatureWillBeRemoved(Guid id)
    {
        if (MiniatureWillBeRemoved != null)
        {
            MiniatureWillBeRemoved(id);
        }
    }

    public void RemoveAsync(IMiniature mini, Action onComplete)
    {
        tabletopControllerI.Remove(mini, state);
        onComplete();
    }

    public void RemoveMiniatureAsync(int viewID, Action onComplete)
    {
        tabletopControllerI.RemoveMiniature(viewID, state);
        onComplete();
    }

    public void ReplaceMapAsync(ReplaceMapEventArgs args, bool showExtents, Action onComplete)
    {
        // MapReplaced is raised inside the internal completion and before onComplete, so listeners
        // learn the new map's ID first.
        tabletopControllerI.ReplaceMapAsync(args, showExtents, state, () =>
        {
            if (MapReplaced != null)
            {
                MapReplaced(args.AssetID);
            }
            onComplete();
        });
    }

    public void SerializeAsync(bool overrideToUseForegroundProcessing, Action<string> onComplete)
    {
        tabletopControllerI.SerializeAsync(overrideToUseForegroundProcessing, onComplete, state);
    }

    public void SetClearAsync(bool isClear)
    {
        tabletopControllerI.SetClear(isClear, state);
    }

    public void SetMapTextureAsync(Texture2D mapTexture)
    {
        tabletopControllerI.SetMapTexture(mapTexture, state);
    }

    public void SetMapToBlankAsync()
    {
        tabletopControllerI.SetMapToBlank(state);
    }

    public void SetRenderIsTopDownView(bool isTopDown)
    {
        state.Tabletop.RenderIsTopDownView(isTopDown);
        // Minis are re-faced straight after the view switch, so their facing matches the new view
        // at once.
        tabletopControllerI.FaceMinisTowardCameraIfNeeded(state);
    }

    public bool TryGetLabelledObject(Guid guid, out ILabelledObject labelledObject)
    {
        return tabletopControllerI.TryGetLabelledObject(guid, out labelledObject, state);
    }

    public bool TryGetMiniature(Guid guid, out IMiniature mini)
    {
        return tabletopControllerI.TryGetMiniature(guid, out mini, state);
    }

    public bool TryGetMiniature(int viewID, out IMiniature mini)
    {
        // The same lookup keyed by network view ID instead of Guid.
        return tabletopControllerI.TryGetMiniature(viewID, out mini, state);
    }

    public void Update()
    {
        // This class is not a MonoBehaviour, so its holder must call this each frame for the
        // internal controller to advance.
        tabletopControllerI.Update(state);
    }
    #endregion // Methods.
}
