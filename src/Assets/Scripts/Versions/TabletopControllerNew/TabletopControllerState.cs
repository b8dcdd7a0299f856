/*
 * Bundles the camera controller, task queues, texture loader, settings and tabletop that
 * TabletopControllerInternal receives on each call, along with flags it tracks between calls.
 */
using UnityEngine;

public class TabletopControllerState
{
    #region Constructor.
    public TabletopControllerState(ICameraController cameraController, ZalraDor.IMainThreadTasksQueue mainThreadTasksQueue, ISceneTextureLoader sceneTextureLoader, ISettingsInfo settingsInfo, ITabletop tabletop, ZalraDor.ISubFrameTaskQueue tasks)
    {
        CameraController = cameraController;
        MainThreadTasksQueue = mainThreadTasksQueue;
        Tasks = null;
        SceneTextureLoader = sceneTextureLoader;
        Settings = settingsInfo;
        // Seeds ShowGridPrev from the current setting, so the first OnShowGridChanged with the
        // same value does nothing.
        ShowGridPrev = settingsInfo.ShowGrid;
        Tabletop = tabletop;
        Tasks = tasks;
        // IsClear writes through to Tabletop, so it must be set only after Tabletop is assigned
        // above.
        IsClear = false;
        TexturesAreClear = false;
    }
    #endregion // Constructor.

    #region Properties.
    public ICameraController CameraController { get; private set; }
    /// <summary>
    /// No backing field: reads and writes go straight to the tabletop.
    /// </summary>
    public bool IsClear { get { return Tabletop.IsClear; } set { Tabletop.IsClear = value; } }
    public ReplaceMapEventArgs MapArgs { get; set; }
    // Used to queue this controller's state modifications that were generated outside the main thread.
    public ZalraDor.IMainThreadTasksQueue MainThreadTasksQueue { get; private set; }
    public ISceneTextureLoader SceneTextureLoader { get; set; }
    public ISettingsInfo Settings { get; private set; }
    public bool ShowGridPrev { get; set; }
    public ZalraDor.ISubFrameTaskQueue Tasks { get; private set; }
    public ITabletop Tabletop { get; private set; }
    public bool TexturesAreClear { get; set; }
    #endregion // Properties.
}
