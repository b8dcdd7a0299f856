/*
 * Builds the tabletop object graph by hand in Start, then runs one scripted sequence: replace the
 * map, and once that completes, reveal a large batch of fog-of-war grid positions. Most services
 * are full classes. Settings, storage, texture saving, miniature fog of war and the miniature
 * reactor come from the Bugs namespace, which answers with fixed values and immediate callbacks.
 * The multi-task sub-frame runner is the queue shared by the fog-of-war tree, tabletop controller,
 * async queue and reactor, and the main-thread task queue is initialised with it.
 */
using UnityEngine;
using DraleVik;
using TorvaTia;
using ZalraDor;
using Bugs;
using Storage = Bugs.Storage;

public class iOS64BitBugMainBehaviour : MonoBehaviour
{
    public MainThreadTasksBehaviour MainThreadTasks;
    public MainThreadTasksQueueBehaviour MainThreadTaskQueue;
    public GameObject MapRectsRoot;
    public GameObject MapTotallingRectTemplate;
    public MaterialFactoryBehaviour MaterialFactory;

    public SubFrameTaskRunnerBehaviour SubFrameTaskRunnerOld;
    public SubFrameTaskRunnerSimpleBehaviour SubFrameTaskRunnerSingle;
    public SubFrameTaskRunnerMultiBehaviour SubFrameTaskRunnerMulti;

    ApplicationWrapper applicationWrapper;
    CameraController cameraController;
    FogOfWarReactor fogOfWarReactor;
    FogOfWarTotallingQuadTree fogOfWarTree;
    GameAuthority gameAuthority;
    GuidWrapper guidWrapper;
    AssetCollections<MapAsset> maps;
    MeshFactory meshFactory;
    Bugs.MiniatureReactor miniatureReactor;
    Bugs.MiniatureFogOfWar miniFogOfWar;
    ModelFactory modelFactory;
    AssetCollections<PortraitAsset> portraits;
    PhysicsWrapper physicsWrapper = new PhysicsWrapper();
    Bugs.Settings settings;
    Storage storage;
    TabletopModel tabletop;
    TabletopController tabletopController;
    Bugs.TextureAssetSaver textureAssetSaver;

	void Start()
    {
        applicationWrapper = new ApplicationWrapper();
        cameraController = new CameraController();
        gameAuthority = new GameAuthority(new MultiplayerInfo());
        guidWrapper = new GuidWrapper();
        storage = new Storage();
        textureAssetSaver = new Bugs.TextureAssetSaver();

        maps = new AssetCollections<MapAsset>(applicationWrapper, guidWrapper, MainThreadTasks, storage, textureAssetSaver);
        portraits = new AssetCollections<PortraitAsset>(applicationWrapper, guidWrapper, MainThreadTasks, storage, textureAssetSaver);

        meshFactory = new MeshFactory();

        miniFogOfWar = new Bugs.MiniatureFogOfWar();
        miniatureReactor = new Bugs.MiniatureReactor();
        settings = new Bugs.Settings();

        modelFactory = new ModelFactory(MapRectsRoot, MapTotallingRectTemplate, MaterialFactory, meshFactory, settings);

        // The sub-frame queue is initialised here, before fogOfWarTree, tabletopController,
        // tabletopQueue and fogOfWarReactor receive it, so its runner exists before any of them
        // can enqueue work.
        TimeWrapper timeWrapper = new TimeWrapper(MainThreadTaskQueue);
        ISubFrameTaskQueue subFrameTaskQueue = SubFrameTaskRunnerMulti;
        subFrameTaskQueue.Init(timeWrapper);
        MainThreadTaskQueue.Init(subFrameTaskQueue);

        fogOfWarTree = new FogOfWarTotallingQuadTree(modelFactory, settings, subFrameTaskQueue);

        tabletop = new TabletopModel(fogOfWarTree, MainThreadTasks, MaterialFactory);

        tabletopController = new TabletopController(
            cameraController,
            MainThreadTaskQueue,
            maps,
            portraits,
            tabletop,
            subFrameTaskQueue,
            storage,
            meshFactory,
            settings);

        AsyncQueue<ITabletopController> tabletopQueue = new AsyncQueue<ITabletopController>(tabletopController, subFrameTaskQueue);

        fogOfWarReactor = new FogOfWarReactor(gameAuthority, MaterialFactory, miniFogOfWar, miniatureReactor, modelFactory, physicsWrapper, settings, tabletopQueue, subFrameTaskQueue);

        ReplaceMapEventArgs args = new ReplaceMapEventArgs(System.Guid.Empty, Vector2.zero, 150f, "Bug Test");

        SafeDebug.LogWithTime("Starting to replace map.");

        fogOfWarReactor.ReplaceMapAsync(
            args,
            true,
            false,
            tabletopController,
            () =>
            {
                // The loops cover i and j from -64 to 63, a 128 by 128 block of 16384 positions in
                // the XZ plane at height zero.
                int jogWidth = 64;

                int startX = -jogWidth;
                int endX = jogWidth;
                int startY = -jogWidth;
                int endY = jogWidth;

                var revealGrids = new System.Collections.Generic.List<Vector3>();

                float count = 0;

                for (int i = startX; i < endX; ++i)
                {
                    for (int j = startY; j < endY; ++j)
                    {
                        // Leaves out each position whose running count is a multiple of 259. In 0
                        // to 16383 that is 0, 259, … up to 63 × 259 = 16317, so 64 positions are
                        // skipped and 16320 are added. count is a float, but it stays an exact
                        // integer at these sizes, so the modulo test is exact.
                        if ((count % 259) != 0)
                        {
                            Vector3 go = new Vector3(i, 0f, j);

                            revealGrids.Add(go);
                        }

                        ++count;
                    }
                }

                // RevealGridsAsync takes a Vector3 array, so the list is copied into one of
                // matching length.
                Vector3[] loc = new Vector3[revealGrids.Count];

                revealGrids.CopyTo(loc);

                // Reveals all 16320 positions in a single call; the completion callback only
                // writes a log line.
                fogOfWarReactor.RevealGridsAsync(loc, true, tabletopController, () => Debug.Log("Reveal grids complete."));
            });
	}
	
	void Update()
    {
	}
}
