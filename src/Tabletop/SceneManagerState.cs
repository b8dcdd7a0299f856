/*
 * Holds the services that SceneManagerInternal reaches through each call: camera, fog, authority,
 * JSON, main-thread queue, minis, prefs, settings, spawner, task queues and thread pool. It also
 * holds one mutable flag shared between map replacement and loading. The constants give the keys
 * and the elevation band for top-down view.
 */
using ZalraDor;

public class SceneManagerState {
    public const string CameraKey = "camera";
    public const string CameraPositionKey = "position";
    public const string CameraTargetKey = "target";
    public const string CameraUpKey = "up";
    public const string TabletopKey = "tabletop";
    /// <summary>
    /// Elevation in degrees at which the view switches to top-down; together with the hysteresis
    /// below, this gives switch points at 65 and 75.
    /// </summary>
    public const float TopDownElevationThreshold = 70f;
    public const float TopDownElevationHysteresis = 5f;

    public SceneManagerState(ICameraController cameraController, IFogOfWarManager fogOfWar, IGameAuthority gameAuthority, IJSONHelper jsonHelper, IMainThreadTasksQueue mainThreadTasks, IMiniatureManager miniatureManager,
    IPlayerPrefsWrapper prefs, ISettings settings, ISpawner spawner, ISubFrameTaskQueue subFrameTaskQueue, IAsyncQueue<ITabletopController> tabletopControllerQueue, IThreadPoolWrapper threadPool) {
        CameraController = cameraController;
        FogOfWar = fogOfWar;
        GameAuthority = gameAuthority;
        JSONHelper = jsonHelper;
        MainThreadTasks = mainThreadTasks;
        MapWasReplacedWhileTabletopClear = false;
        MiniatureManager = miniatureManager;
        Prefs = prefs;
        Settings = settings;
        Spawner = spawner;
        SubFrameTaskQueue = subFrameTaskQueue;
        TabletopControllerQueue = tabletopControllerQueue;
        ThreadPool = threadPool;
    }

    public ICameraController CameraController { get; private set; }
    public IFogOfWarManager FogOfWar { get; private set; }
    public IGameAuthority GameAuthority { get; private set; }
    public IJSONHelper JSONHelper { get; private set; }
    public IMainThreadTasksQueue MainThreadTasks { get; private set; }
    /// <summary>
    /// Set when a map is replaced on a clear tabletop, and reset once a Load finishes adding minis.
    /// </summary>
    public bool MapWasReplacedWhileTabletopClear { get; set; }
    public IMiniatureManager MiniatureManager { get; private set; }
    public IPlayerPrefsWrapper Prefs { get; private set; }
    public ISettings Settings { get; private set; }
    public ISpawner Spawner { get; private set; }
    public ISubFrameTaskQueue SubFrameTaskQueue { get; private set; }
    public IAsyncQueue<ITabletopController> TabletopControllerQueue { get; private set; }
    public IThreadPoolWrapper ThreadPool { get; private set; }
}
