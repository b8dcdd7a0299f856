/*
 * Starts the application as a Unity MonoBehaviour and then drives it each frame. Start deactivates
 * every view and builds the logging, Azure, account and storage services. It then begins loading
 * the map collection asynchronously. Its callback StartMapsInitComplete loads portraits, and that
 * callback, StartMiniaturesInitComplete, builds the tabletop, multiplayer, scene and sync objects
 * and finally the main view controller. Until that last step viewController is null and Update,
 * LateUpdate and OnGUI do nothing. Focus loss, editor quit, low memory and error logs are routed
 * to saving, cache trimming and analytics.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// Public fields are set in the Inspector. Private fields hold the services built during startup so
/// that the init callbacks and frame callbacks can reuse them.
/// </summary>
public class MyGUIBehaviour : MonoBehaviour
{
    /// <summary>
    /// Runs once. Each object it builds is either stored in a field for the later callbacks or
    /// passed straight into a constructor, so every dependency must be created above the line that
    /// consumes it.
    /// </summary>
    void Start()
    {
        PrepareWebPlayer();
        ZalraDor.SafeDebug.EnableIfDebug("com.veltanor.threedvirtualtabletop.exported.utils.Logger");
        ZalraDor.SafeDebug.Log("Began MyGUIBehaviour.Start()");
        ZalraDor.SafeDebug.Log("Persistent data path: " + Application.persistentDataPath);
        
        
        // This should probably be the very first thing to run.
        applicationHelper = new DraleVik.ApplicationHelper();
        applicationHelper.OnBegin();
        // From here on, Error and Exception log messages reach OnLog. Messages logged before this
        // line are not forwarded to analytics.
        Application.RegisterLogCallback(OnLog);
        ZalraDor.SafeDebug.Log("MyGUIBehaviour.Start() 1");
        
        // All views must be inactive at first, or their awakes will be called.
        {
            ViewAccount.gameObject.SetActive(false);
            ViewAlertOnTop.gameObject.SetActive(false);
            ViewAlertProximal.gameObject.SetActive(false);
            ViewPromoCode.gameObject.SetActive(false);
            ViewScenarios.gameObject.SetActive(false);
            ViewSettings.gameObject.SetActive(false);
            ViewTabletop.gameObject.SetActive(false);
            ViewTemplate.SetActive(false);
            ViewTubs.gameObject.SetActive(false);
            ViewWaitOnTop.gameObject.SetActive(false);
        }
        // Stays disabled here. Later it is wrapped in a CameraWrapper and handed to the scene
        // manager.
        ThumbnailCamera.enabled = false;
        
        {
            // A single logger instance is shared by many of the services constructed below.
            logger = new Logger();
            ZalraDor.SafeDebug.Log("MyGUIBehaviour.Start() 1.1");
            
            // Parts have Awake and Start calls in them. We need those called before
            // anything else, so I make an Init call inside Awake-called code.
            azureMobileServicesBehaviour.Init(logger);
            ZalraDor.SafeDebug.Log("MyGUIBehaviour.Start() 1.2");
            // Takes the behaviour initialised on the line above, along with mainThreadTasks, which
            // is an Inspector reference rather than something built here.
            azureMobileServices = new AzureMobileServices(azureMobileServicesBehaviour, httpBehaviour, logger, mainThreadTasks);
            
            ZalraDor.SafeDebug.Log("MyGUIBehaviour.Start() 2");
            // Must precede both BeginInit calls, because they read DeviceSpec.Current.
            DeviceSpec.Set();
            ZalraDor.SafeDebug.Log("MyGUIBehaviour.Start() 2.1");
            httpUseStatus = new TorvaTia.HttpUseStatus();
            ZalraDor.SafeDebug.Log("MyGUIBehaviour.Start() 2.2");
            var uniBillerFacade = new UniBillerWrapper();
            ZalraDor.SafeDebug.Log("MyGUIBehaviour.Start() 2.3");
            IBlarg blarg = new TorvaTia.Blarg(blargBehaviour, logger, uniBillerFacade);
            ZalraDor.SafeDebug.Log("MyGUIBehaviour.Start() 2.4");
            // TubManager, and later MultiplayerManager, take the table manager exposed by
            // azureMobileServices, so that object must already exist.
            TorvaTia.TubManager tubManager = new TorvaTia.TubManager(azureMobileServices, blarg, logger, azureMobileServices.TableManager);
            ZalraDor.SafeDebug.Log("MyGUIBehaviour.Start() 2.5");
            AppUserManager appUserManager = new AppUserManager(azureMobileServices, logger);
            // Kept in a field because the asset collections, the syncer, SyncControl and the view
            // controller factory built later all receive it.
            accountManager = new TorvaTia.AccountManager(appUserManager, azureMobileServices, httpBehaviour, tubManager);
            
            
            
            // Hands the four Inspector skins and the canvas scaler to GUISpec. OnGUI applies
            // GUISpec.CurrentSkin on every call.
            TorvaTia.GUISpec.SetSkins(LowResSmallerScreen, LowResBiggerScreen, HighResSmallerScreen, HighResBiggerScreen, canvasScaler);
            
            applicationWrapper = new ZalraDor.ApplicationWrapper();
            
            // Apparently this must happen before asset collections initialization, which begins asynchronously and needs it.
            storage = new ZalraDor.StorageQueue(storageBehaviour_Unity);
            
            // httpBehaviour needs storage, so this call has to follow the StorageQueue
            // construction.
            httpBehaviour.Init(storage);
            
            // The same saver is later given to the portrait collection as well.
            textureAssetSaver = new TextureAssetSaver(storage);
            
            // Begins asynchronous initialization
            guidWrapper = new GuidWrapper();
            // guidWrapper, storage and textureAssetSaver are reused unchanged when the portrait
            // collection is built in StartMapsInitComplete.
            maps = new AssetCollections<MapAsset>(applicationWrapper, guidWrapper, mainThreadTasks, storage, textureAssetSaver);
            {
                var included = new DraleVik.IncludedMapCollectionMaker();
                ZalraDor.SafeDebug.Log("MyGUIBehaviour.Start() Initing maps.");
                // Start returns right after this call. StartMapsInitComplete is passed as the
                // completion callback and carries on the startup, so nothing placed below this
                // line may assume the maps are loaded.
                maps.BeginInit(included, accountManager, azureMobileServices, DeviceSpec.Current, storage, httpUseStatus, StartMapsInitComplete);
            }
            
            ZalraDor.SafeDebug.Log("Got to the end of MyGUIBehaviour.Start().");
        }
    }
    
    /// <summary>
    /// Completion callback of the maps init. It registers maps with httpUseStatus only now that
    /// loading has finished. It then starts the portrait collection the same way, chaining to
    /// StartMiniaturesInitComplete.
    /// </summary>
    void StartMapsInitComplete()
    {
        httpUseStatus.AddHttpUser(maps);
        
        // Similar to the maps task above.
        portraits = new AssetCollections<PortraitAsset>(applicationWrapper, guidWrapper, mainThreadTasks, storage, textureAssetSaver);
        {
            var included = new DraleVik.IncludedPortraitCollectionMaker();
            portraits.BeginInit(included, accountManager, azureMobileServices, DeviceSpec.Current, storage, httpUseStatus, StartMiniaturesInitComplete);
        }
    }
    
    /// <summary>
    /// Completion callback of the portrait init, so both collections have finished loading when it
    /// runs. It builds the rest of the object graph in dependency order and ends by creating and
    /// enabling the main view controller, which is the step that switches on per-frame work.
    /// </summary>
    void StartMiniaturesInitComplete()
    {
        ZalraDor.SafeDebug.Log("StartMiniaturesInitComplete()");
        httpUseStatus.AddHttpUser(portraits);
        // Login restoration starts only after both asset collections are ready.
        accountManager.BeginRestoreLogin();
        
        {
            var settingsState = new SettingsState();
            ZalraDor.PlayerPrefsWrapper playerPrefsWrapper = new ZalraDor.PlayerPrefsWrapper();
            
            // The two Inspector queues are wired to each other. The sub-frame queue gets a
            // TimeWrapper built over the main-thread queue, and then the main-thread queue gets
            // the sub-frame queue. Both Init calls must run before any constructor below that
            // takes either queue or time.
            ZalraDor.ISubFrameTaskQueue subFrameTaskQueue = subFrameTaskRunnerMulti;
            ZalraDor.TimeWrapper time = new ZalraDor.TimeWrapper(mainThreadTasksQueue);
            subFrameTaskQueue.Init(time);
            mainThreadTasksQueue.Init(subFrameTaskQueue);
            
            
            
            SystemInfoWrapper systemInfoWrapper = new SystemInfoWrapper();
            TorvaTia.MultiplayerManager multiplayerManager = new TorvaTia.MultiplayerManager(accountManager, applicationHelper, azureMobileServices, guidWrapper, logger, multiplayerBehaviour, playerPrefsWrapper, systemInfoWrapper, azureMobileServices.TableManager, time);
            
            // This one Settings instance, backed by the state object and the PlayerPrefs wrapper,
            // is passed to the settings behaviour, factories, fog of war, labels, scene and views
            // below.
            settings = new Settings(settingsState, playerPrefsWrapper);
            settingsBehaviour.Init(settings, multiplayerManager);
            ZalraDor.SafeDebug.Log("StartMiniaturesInitComplete() 0");
            var meshFactory = new MeshFactory();
            var modelFactory = new ModelFactory(MapRectsRoot, MapTotallingRectTemplate, materialFactory, meshFactory, settings);
            ZalraDor.SafeDebug.Log("StartMiniaturesInitComplete() 0.1");
            var fogOfWarTQT = new FogOfWarTotallingQuadTree(modelFactory, settings, subFrameTaskQueue);
            TabletopModel tabletopModel = new TabletopModel(fogOfWarTQT, mainThreadTasks, materialFactory);
            ZalraDor.SafeDebug.Log("StartMiniaturesInitComplete() 0.2");
            var gameAuthority = new GameAuthority(multiplayerManager);
            ZalraDor.SafeDebug.Log("StartMiniaturesInitComplete() 1");
            
            var cameraController = new CameraController();
            // Both asset collections loaded by the earlier callbacks are passed in here.
            var tabletopController = new TabletopController(cameraController, mainThreadTasksQueue, maps, portraits, tabletopModel, subFrameTaskQueue, storage, meshFactory, settings);
            
            
            // Most reactors and managers below take tabletopQueue rather than the tabletop
            // controller itself.
            var tabletopQueue = new TabletopQueue(tabletopController, subFrameTaskQueue);
            var miniatureFogOfWar = new MiniatureFogOfWar(gameAuthority, materialFactory, subFrameTaskQueue, tabletopModel, tabletopQueue);
            ZalraDor.SafeDebug.Log("StartMiniaturesInitComplete() 1.1");
            var physicsWrapper = new PhysicsWrapper();
            ZalraDor.SafeDebug.Log("StartMiniaturesInitComplete() 1.2");
            
            
            
            
            
            ZalraDor.SafeDebug.Log("StartMiniaturesInitComplete() 2");
            var canvasScalerWrapper = new ZalraDor.CanvasScalerWrapper(canvasScaler);
            var guiUtils = new ZalraDor.GUIUtils(canvasScalerWrapper);
            ZalraDor.LabelReactor labelReactor = new ZalraDor.LabelReactor(cameraController, guiUtils, LabelDisplayerBehaviour, tabletopQueue, settings);
            var miniatureReactor = new MiniatureReactor(labelReactor, miniatureFogOfWar, spawnerBehaviour.MiniaturePrefab, modelFactory, multiplayerManager, tabletopQueue);
            var fogOfWarReactor = new FogOfWarReactor(gameAuthority, materialFactory, miniatureFogOfWar, miniatureReactor, modelFactory, physicsWrapper, settings, tabletopQueue, subFrameTaskQueue);
            // MapSpawner and spawnerBehaviour are scene objects, so they receive their
            // dependencies through Init calls instead of constructors.
            MapSpawner.Init(gameAuthority, fogOfWarReactor, tabletopQueue, time);
            ZalraDor.SafeDebug.Log("StartMiniaturesInitComplete() 3");
            spawnerBehaviour.InitForConstruction(cameraController, miniatureReactor, modelFactory, multiplayerManager, tabletopQueue);
            
            ZalraDor.SafeDebug.Log("StartMiniaturesInitComplete() 4");
            miniatureMultiplayerBehaviour.Init(miniatureReactor, tabletopQueue);
            var miniatureMultiplayer = new MiniatureMultiplayer(miniatureMultiplayerBehaviour, spawnerBehaviour, tabletopQueue);
            ZalraDor.PhotonNetworkWrapper photonNetworkWrapper = new ZalraDor.PhotonNetworkWrapper();
            var miniatureManager = new MiniatureManager(miniatureMultiplayer, miniatureReactor, multiplayerManager, photonNetworkWrapper, tabletopQueue);
            
            
            
            
            var fogOfWarManager = new FogOfWarManager(fogOfWarReactor, MapSpawner, multiplayerManager, ViewTabletop, playerPrefsWrapper, settings, tabletopQueue);
            
            
            
            ZalraDor.SafeDebug.Log("StartMiniaturesInitComplete() 5");
            var jsonHelper = new ZalraDor.JSONHelper(logger);
            var threadPoolWrapper = new ZalraDor.ThreadPoolWrapper();
            // Kept in a field because OnLowMemory and OnApplicationEnd use it. The thumbnail
            // camera disabled in Start reaches it here.
            sceneManager = new DraleVik.SceneManager(cameraController, fogOfWarManager, gameAuthority, jsonHelper, mainThreadTasksQueue, miniatureManager, portraits, maps, playerPrefsWrapper, settings, spawnerBehaviour, subFrameTaskQueue, tabletopController, tabletopQueue, threadPoolWrapper, new ZalraDor.CameraWrapper(ThumbnailCamera), multiplayerManager);
            ZalraDor.SafeDebug.Log("StartMiniaturesInitComplete() 6");
            
            // Called before any view controller exists. OnApplicationEnd later calls Save(true) on
            // this same object.
            sceneManager.Load();
            
            
            ZalraDor.SafeDebug.Log("MyGUIBehaviour.Start() 5");
            
            
            
            // Syncer and SyncControl both work on the two asset collections and the account
            // manager built earlier.
            DraleVik.ISyncer syncer = new DraleVik.Syncer(accountManager, portraits, maps, storage);
            // Assigned before viewController. Update calls syncControl only inside the
            // viewController check, so it never reaches syncControl while it is null.
            syncControl = new DraleVik.SyncControl(accountManager, portraits, maps, syncer);
            
            
            
            
            ScenariosCollection collection = new ScenariosCollection(1, applicationWrapper, jsonHelper, mainThreadTasksQueue, storage, time);
            
            
            // Receives the same view behaviours that Start deactivated.
            ViewFactoryTabletop viewFactory = new ViewFactoryTabletop(ViewAccount, ViewAlertOnTop, ViewAlertProximal, ViewPromoCode, ViewScenarios, ViewSettings, ViewTabletop, ViewTubs, ViewWaitOnTop);
            
            SpriteCache.Init(storage);
            
            
            {
                var guiMaker = new GUIMaker();
                var inputWrapper = new ZalraDor.InputWrapper();
                var manipulationState = new DraleVik.ManipulationState(guiUtils, inputWrapper, sceneManager, ViewTabletop);
                var messageDisplayPrefs = new ZalraDor.MessageDisplayPrefs(playerPrefsWrapper, time);
                ZalraDor.Platform platform = new ZalraDor.Platform();
                ZalraDor.ScreenWrapper screenWrapper = new ZalraDor.ScreenWrapper();
                var viewFactoryTabletop = new DraleVik.ViewControllerFactoryTabletop(viewFactory, applicationWrapper, gameAuthority, jsonHelper, mainThreadTasksQueue, photosBehaviour, portraits, messageDisplayPrefs, maps, sceneManager, guidWrapper, guiMaker, guiUtils, null, inputWrapper, accountManager, logger, syncControl, multiplayerManager, platform, collection, screenWrapper, spawnerBehaviour, SpriteCache, storage, manipulationState, settings, tabletopController, time);
                
                // From here on viewController is non-null, so Update, LateUpdate and OnGUI begin
                // forwarding to it.
                viewController = viewFactoryTabletop.CreatePlayingMainViewController();
                viewController.ViewEnabled = true;
                
                Application.targetFrameRate = 60;
                
                // Runs after the view controller is enabled, as the last step of startup.
                collection.InitAsync();
                
                ZalraDor.SafeDebug.Log("All stages of Start() are now complete.");
            }
        }
    }



    /// <summary>
    /// Forwards only once StartMiniaturesInitComplete has created the view controller.
    /// </summary>
    void LateUpdate()
    {
        if(viewController != null)
        {
            viewController.LateUpdate();
        }
    }

    void PrepareWebPlayer()
    {
    }
    
    UnityEngine.UI.CanvasScaler GetCanvasScaler()
    {
        return canvasScaler;
    }

    /// <summary>
    /// Outside the editor, this loads a TextAsset from Resources at the path built from the js
    /// folder and the filename. It then evaluates the text in the page hosting the player through
    /// Application.ExternalEval. In the editor it does nothing.
    /// </summary>
    void RunJavascriptFile(string filename)
    {
        if(!Application.isEditor)
        {
            string scriptPath = ZalraDor.FileUtil.Combine("js", filename);
            UnityEngine.TextAsset scriptText = (UnityEngine.TextAsset)Resources.Load(scriptPath);
            UnityEngine.Application.ExternalEval(scriptText.text);
        }
    }

    /// <summary>
    /// Gaining focus calls applicationHelper.OnBegin again; the null check covers the time before
    /// Start creates the helper. Losing focus runs the same end handling as an editor quit,
    /// including the scene save.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        ZalraDor.SafeDebug.Log("OnApplicationFocus: " + focusStatus);
        if(focusStatus)
        {
            if(applicationHelper != null)
            {
                applicationHelper.OnBegin();
            }
        }
        else
        {
            OnApplicationEnd();
        }
    }
    
    void OnApplicationPause(bool pauseStatus)
    {
        ZalraDor.SafeDebug.Log("OnApplicationPause: " + pauseStatus);
    }
    
 
    /// <summary>
    /// Quitting calls OnApplicationEnd only in the editor. Elsewhere this callback only logs.
    /// </summary>
    void OnApplicationQuit()
    {
        ZalraDor.SafeDebug.Log("OnApplicationQuit()");
        
        if(Application.isEditor)
        {
            OnApplicationEnd();
        }
    }
    
    /// <summary>
    /// Receives every Unity log message once Start registers it. Unity's stackTrace argument is
    /// replaced by a trace captured here. Only Exception and Error messages are then logged with a
    /// prefix and sent to AnalyticsBridge; all other log types fall to default and are ignored.
    /// </summary>
    void OnLog(string logString, string stackTrace, LogType type)
    {
        stackTrace = String.Empty;
        stackTrace = StackTraceUtility.ExtractStackTrace();
        
        switch(type)
        {
        case LogType.Exception:
            ZalraDor.SafeDebug.Log("EXCEPTION: " + logString + " " + stackTrace);
            DraleVik.AnalyticsBridge.LogException(logString, stackTrace);
            break;
        case LogType.Error:
            ZalraDor.SafeDebug.Log("ERROR: " + logString + " " + stackTrace);
            DraleVik.AnalyticsBridge.LogError(logString, stackTrace);
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Trims the texture caches of both collections. Scene textures are cleared too, but only while
    /// the scene manager reports its camera disabled. The garbage collection and UnloadUnusedAssets
    /// come last so they can reclaim what the trims and clears released.
    /// </summary>
    void OnLowMemory(string notUsed)
    {
        maps.TrimTextureCache();
        portraits.TrimTextureCache();
        if (!sceneManager.CameraIsEnabled)
        {
            ZalraDor.SafeDebug.Log("Scene textures cleared due to low memory");
            sceneManager.ClearTextures();
        }
        System.GC.Collect();
        UnityEngine.Resources.UnloadUnusedAssets();
        ZalraDor.SafeDebug.Log("OnLowMemory");
    }
    

    /// <summary>
    /// Shared by focus loss and editor quit. Each step is null-checked so it can run before startup
    /// finishes. The scene is saved with Save(true) only once sceneManager exists.
    /// </summary>
    void OnApplicationEnd()
    {
        ZalraDor.SafeDebug.Log("MyGUIBehaviour.OnApplicationEnd()");
        if (applicationHelper != null)
        {
            applicationHelper.OnEnd();
        }
        
        if(sceneManager != null)
        {
            sceneManager.Save(true);
        }
    }

    /// <summary>
    /// Sets the global IMGUI skin on every call, then replaces viewController with whatever its
    /// OnGUI returns. A controller hands over to another by returning it. Returning null stops all
    /// forwarding in Update, LateUpdate and OnGUI.
    /// </summary>
    void OnGUI()
    {
        GUI.skin = TorvaTia.GUISpec.CurrentSkin;
        if(viewController != null)
        {
            viewController = viewController.OnGUI();
        }
    }

    /// <summary>
    /// Each yield return null resumes on the next frame, so SetSkins runs two frames after the
    /// coroutine starts, with the same arguments Start uses.
    /// </summary>
    IEnumerator SetSkinsCo()
    {
        ZalraDor.SafeDebug.Log("SetSkinsCo() called.");
        yield return null;
        ZalraDor.SafeDebug.Log("SetSkinsCo() should be next frame.");
        yield return null;
        ZalraDor.SafeDebug.Log("SetSkinsCo() about to do real work");
        TorvaTia.GUISpec.SetSkins(LowResSmallerScreen, LowResBiggerScreen, HighResSmallerScreen, HighResBiggerScreen, canvasScaler);
    }
    
    
    /// <summary>
    /// Also drives syncControl each frame. It shares the viewController guard because both objects
    /// are created in StartMiniaturesInitComplete, syncControl first.
    /// </summary>
    void Update()
    {
        if(viewController != null)
        {
            viewController.Update();
            syncControl.Update();
        }
    }

    public GUISkin LowResSmallerScreen;
    public GUISkin LowResBiggerScreen;
    public GUISkin HighResSmallerScreen;
    public GUISkin HighResBiggerScreen;
    
    public AzureMobileServicesBehaviour azureMobileServicesBehaviour;
    public BlargBehaviour blargBehaviour;
    public HttpBehaviour httpBehaviour;
    /// <summary>
    /// Public, but Start overwrites it with a new instance, so any Inspector value is replaced.
    /// </summary>
    public TorvaTia.HttpUseStatus httpUseStatus;
    public ZalraDor.LabelDisplayerBehaviour LabelDisplayerBehaviour;
    public MainThreadTasksBehaviour mainThreadTasks;
    public GameObject MapRectsRoot;
    public MapSpawnerBehaviour MapSpawner;
    public MaterialFactoryBehaviour materialFactory;
    public MiniatureMultiplayerBehaviour miniatureMultiplayerBehaviour;
    public MultiplayerBehaviour multiplayerBehaviour;
    public PhotosBehaviour photosBehaviour;
    public SettingsBehaviour settingsBehaviour;
    public SpawnerBehaviour spawnerBehaviour;
    public ZalraDor.SpriteCacheBehaviour SpriteCache;
    public ZalraDor.StorageBehaviour_Web storageBehaviour_Web;
    public ZalraDor.StorageBehaviour_Unity storageBehaviour_Unity;
    public ZalraDor.SubFrameTaskRunnerMultiBehaviour subFrameTaskRunnerMulti;
    public ZalraDor.MainThreadTasksQueueBehaviour mainThreadTasksQueue;
    
    
    public UnityEngine.GameObject MapCombiningRectTemplate;
    public UnityEngine.GameObject MapTotallingRectTemplate;
    public ViewAccountBehaviour ViewAccount;
    public ViewAlertOnTopBehaviour ViewAlertOnTop;
    public ViewAlertProximalBehaviour ViewAlertProximal;
    public ViewPromoCodeBehaviour ViewPromoCode;
    public ViewScenariosBehaviour ViewScenarios;
    public ViewSettingsBehaviour ViewSettings;
    public ViewTabletopBehaviour ViewTabletop;
    public ViewTubsBehaviour ViewTubs;
    public GameObject ViewTemplate;
    public ViewWaitOnTopBehaviour ViewWaitOnTop;
    
    /// <summary>
    /// Used both by GUISpec.SetSkins and by the CanvasScalerWrapper behind GUIUtils.
    /// </summary>
    public UnityEngine.UI.CanvasScaler canvasScaler;
    public Camera ThumbnailCamera;
    
    
    
    TorvaTia.AccountManager accountManager;
    DraleVik.ApplicationHelper applicationHelper;
    ZalraDor.ApplicationWrapper applicationWrapper;
    AzureMobileServices azureMobileServices;
    GuidWrapper guidWrapper;
    Logger logger;
    /// <summary>
    /// Null until StartMiniaturesInitComplete creates it. OnGUI may then replace it with the
    /// controller returned from its own OnGUI.
    /// </summary>
    IViewController viewController;
    DraleVik.SceneManager sceneManager;
    ZalraDor.ISpriteCache theSpriteCache;
    ZalraDor.IStorage storage;
    ITextureAssetSaver textureAssetSaver;
    
    /// <summary>
    /// Assigned in Start and StartMapsInitComplete respectively. Both are trimmed in OnLowMemory.
    /// </summary>
    AssetCollections<MapAsset> maps;
    AssetCollections<PortraitAsset> portraits;
    
    Settings settings;
    DraleVik.SyncControl syncControl;

}
