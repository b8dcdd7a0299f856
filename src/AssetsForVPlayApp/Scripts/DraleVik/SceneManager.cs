/*
 * Fronts the tabletop scene by holding the camera, fog-of-war, map, prefs and miniature services,
 * and turning most requests into work items on an async queue of tabletop controllers. Each queued
 * item gets the controller and an onComplete callback, and the items here call that callback once
 * their part is done or handed on. Camera requests act on the camera controller at once, then
 * queue a follow-up that refreshes the view type or turns miniatures toward the camera. The shared
 * services are bundled into one state object that goes, with every call, to an internal helper
 * that does the heavier work. Loading tries a JSON scene from player prefs, then an older XML
 * tabletop plus camera keys, and otherwise builds a default scene.
 */
using UnityEngine;
using System;
using System.IO;
using MiniJSON;
using System.Xml.Serialization;

using TorvaTia;
using ZalraDor;


namespace DraleVik
{
    public class SceneManager : ISceneManager
    {
        /// <summary>
        /// Raised with a miniature's id and its new locked flag, relayed from the miniature
        /// manager's LockChanged event.
        /// </summary>
        public event Action<Guid, bool> MiniatureLockChanged;

        private const string CameraPositionKey = "CameraPosition";
        private const string CameraTargetKey = "CameraTarget";
        /// <summary>
        /// Player-prefs key that Load reads the JSON scene from; Save hands the same key to the
        /// internal save, so the two paths line up.
        /// </summary>
        private const string kScene = "scene";
        private const string TabletopKey = "Tabletop";
        /// <summary>
        /// Only the presence of this key matters: Load checks HasKey and never reads its value.
        /// </summary>
        private const string StateWasSavedKey = "StateWasSaved";

        /// <summary>
        /// Used by the default scene, by SetCameraToDefaultPosition, and as the fallback when the
        /// old-style prefs lack a camera key.
        /// </summary>
        private Vector3 DefaultCameraPosition = new Vector3(-1.5f, 5f, 7f);
        private Vector3 DefaultCameraTarget = new Vector3(-1.5f, 0, 1.5f);

        private ICameraController cameraController;
        private IAssetCollections<MapAsset> maps;
        private IMultiplayerManager multiplayer;
        private IPlayerPrefsWrapper prefs;
        private ISpawner spawner;
        private ITabletopControllerUpdater tabletopController;
        /// <summary>
        /// Work that needs the tabletop controller goes through this queue, so it runs in the order
        /// it was requested.
        /// </summary>
        private IAsyncQueue<ITabletopController> tabletopControllerQueue;
        private ICameraWrapper thumbnailCamera;

        private int logCount;
        private SceneManagerInternal sceneManagerI;
        private SceneManagerState state;

        private IFogOfWarManager fogOfWar;

        // Elevations above which we are regarded to be in top-down view
        private const float TopDownElevationThreshold = 70.0f;
        private const float TopDownElevationHysteresis = 5.0f;

        public SceneManager(ICameraController cameraController, 
            IFogOfWarManager fogOfWar, 
            IGameAuthority gameAuthority,
            IJSONHelper jsonHelper,
            IMainThreadTasksQueue mainThreadTasks,
            IMiniatureManager miniatureManager,
            IAssetCollections<PortraitAsset> miniatures,
            IAssetCollections<MapAsset> maps,
            IPlayerPrefsWrapper prefs, 
            ISettings settings, 
            ISpawner spawner,
            ISubFrameTaskQueue subFrameTaskQueue,
            ITabletopControllerUpdater tabletopController,
            IAsyncQueue<ITabletopController> tabletopControllerQueue,
            IThreadPoolWrapper threadPool, 
            ICameraWrapper thumbnailCamera,
            IMultiplayerManager multiplayer)
        {
            this.cameraController = cameraController;
            this.fogOfWar = fogOfWar;
            this.maps = maps;
            this.prefs = prefs;
            this.spawner = spawner;
            this.tabletopController = tabletopController;
            this.tabletopControllerQueue = tabletopControllerQueue;
            this.thumbnailCamera = thumbnailCamera;
            this.multiplayer = multiplayer;

            // Joining a game blanks the map, and a disconnect may trigger a respawn of orphaned
            // minis.
            multiplayer.PlayerDisconnected += OnOtherPlayerDisconnected;
            multiplayer.JoiningGame += OnJoiningGame;

            // Encapsulate the lot
            state = new SceneManagerState(
                cameraController, 
                fogOfWar,
                gameAuthority,
                jsonHelper, 
                mainThreadTasks,
                miniatureManager, 
                prefs, 
                settings, 
                spawner,
                subFrameTaskQueue,
                tabletopControllerQueue, 
                threadPool);
            // The helper is built around the state, but every call below still passes that state
            // to it explicitly.
            sceneManagerI = new SceneManagerInternal(state);

            // Lets listeners subscribe to this manager instead of reaching into the miniature
            // manager.
            state.MiniatureManager.LockChanged += OnMiniatureLockChanged;
        }

        public Vector3 CameraTarget
        {
            get { return cameraController.CurrentTargetAt0Y(); }
        }

        public bool FogOfWarMapWasChosenLocally
        {
            get { return fogOfWar.MapWasChosenLocally; }
        }

        public FogOfWarManager.eMode FogOfWarMode
        {
            get { return fogOfWar.Mode; }
            set { fogOfWar.Mode = value; }
        }

        private void OnGUI()
        {
        }

        /// <summary>
        /// Runs every frame: the tabletop controller first, then the camera only while it is
        /// moving.
        /// </summary>
        public void LateUpdate()
        {
            // The tabletop controller does stuff to the shader atlas that has to happen
            // in late update. 
            tabletopController.LateUpdate();

            if (cameraController.IsMoving)
            {
                // Camera movement is advanced here only while IsMoving is true; when it is still,
                // nothing after this check runs.
                cameraController.LateUpdate();

                // View type may have changed, so flow that out to mini/fog components
                tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) 
                { 
                    sceneManagerI.SetViewType(tc, state);
                    onComplete();
                });

                // Reset this so logging happens for a while after camera button completion
                logCount = 0;
            }
        }

        public void Update()
        {
            tabletopController.Update();
        }

        /// <summary>
        /// Builds the facing by flattening the offset to the camera onto the ground plane. Example:
        /// camera at (-1.5, 5, 7) and location (-1.5, 2, 1.5) give (0, 3, 5.5), then (0, 0, 5.5),
        /// which normalizes to (0, 0, 1), so the piece faces +z. If the camera is straight overhead
        /// the flattened vector is zero and Normalize leaves it as zero.
        /// </summary>
        private void AddMiniatureAt(AddBoardPieceEventArgs args, Vector3 location, ITabletopController tabletopController, Action onComplete)
        {
            Vector3 directionTowardCamera = cameraController.Position - location;
            directionTowardCamera.y = 0;
            directionTowardCamera.Normalize();

            Quaternion orientation = Quaternion.LookRotation(directionTowardCamera);
            // The caller's onComplete is passed straight through, so the queue item ends only when
            // the miniature manager reports the add is done.
            state.MiniatureManager.AddAsync(
                location, 
                orientation, 
                args.AssetID, 
                args.Size, 
                args.EscapedName, 
                args.Invisible, 
                args.Locked, 
                tabletopController,
                onComplete);
        }

        public void AddMiniatureAtCameraTarget(AddBoardPieceEventArgs args)
        {
            // The target is read when the call is made, not when the queued item runs, so camera
            // moves in between do not shift the spawn point.
            Vector3 target = cameraController.CurrentTargetAt0Y();
            // Spawns 2 units above the table at the target's x and z: a target of (3, 0, 4) gives
            // (3, 2, 4).
            var startLocation = new Vector3(target.x, 2f, target.z);

            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) 
            { 
                AddMiniatureAt(args, startLocation, tc, onComplete);
            });
        }


        /// <summary>
        /// Runs at once, not through the queue. It renders one frame from the main camera's pose
        /// into the thumbnail camera's texture and reads it back. ReadPixels copies from
        /// RenderTexture.active, which is why the active target is swapped in before and put back
        /// after. The caller owns the returned texture.
        /// </summary>
        public Texture2D CaptureThumbnail()
        {
            RenderTexture oldRenderTexture = RenderTexture.active;

            RenderTexture.active = thumbnailCamera.TargetTexture;
            thumbnailCamera.SetPositionAndRotation(cameraController.Position,
              cameraController.Rotation);
            // The thumbnail camera is enabled only around this one Render call and disabled again
            // below.
            thumbnailCamera.Enabled = true;
            thumbnailCamera.Render();

            // Thumbnails are 256 x 256, so the thumbnail camera's target texture must be at least
            // that large for the read to stay inside it.
            int texWidth = 256;
            Texture2D thumbnailTexture = new Texture2D(texWidth, texWidth, TextureFormat.RGB24, /*mipmap*/ true);
            thumbnailTexture.ReadPixels(new Rect(0, 0, texWidth, texWidth), /*destX*/ 0, /*destY*/ 0);
            // Apply uploads the read pixels to the texture; mipmaps were requested in the
            // constructor above.
            thumbnailTexture.Apply();

            thumbnailCamera.Enabled = false;
            // Restores whatever render target was active before, so other rendering is not left
            // pointing at the thumbnail texture.
            RenderTexture.active = oldRenderTexture;

            return thumbnailTexture;
        }

        public void ClearTextures()
        {
            // These items call onComplete as soon as the controller call returns, so the queue
            // does not wait for the controller's own async work to finish.
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) { tc.ClearTextures(); onComplete(); });
        }

        public void EndMove(IMiniature mini)
        {
            // EndMoveAsync is only started here; the next queued item can run before the move has
            // fully ended.
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) { tc.EndMoveAsync(mini); onComplete(); });
        }

        public void FogOfWarHideAll()
        {
            // Fog operations get onComplete itself, so the queue waits until the fog manager
            // reports the work is done.
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) { fogOfWar.HideAll(tc, onComplete); });
        }

        public void FogOfWarHideGrid(Vector3 position)
        {
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) { fogOfWar.HideGrid(position, tc, onComplete); });
        }

        public void FogOfWarRevealAll()
        {
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) { fogOfWar.RevealAll(tc, onComplete); });
        }

        public void FogOfWarRevealGrid(Vector3 position)
        {
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) { fogOfWar.RevealGrid(position, tc, onComplete); });
        }

        /// <summary>
        /// The callback receives the map name in escaped form, as the parameter name says.
        /// </summary>
        public void GetMapNameAsync(Action<string> onGotEscapedMapName)
        {
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) { sceneManagerI.GetMapNameAsync(onGotEscapedMapName,
              tc, onComplete, state); });
        }

        public void JSONableAsync(Action<object> onJSONable)
        {
            // Passes forSingleDevice as false, unlike the single-device form of the same
            // serialization.
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) { sceneManagerI.JSONableAsync(
              /*forSingleDevice*/ false, onJSONable, tc, onComplete, state); });
        }

        public void LoadTextures()
        {
            SafeDebug.Log("SceneManager.LoadTextures()");
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) { tc.LoadTexturesAsync(); onComplete(); });
        }

        public void LockMiniature(IMiniature mini, bool locked)
        {
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) { sceneManagerI.LockMiniature(mini,
                  locked, tc, onComplete, state); });
        }

        public void SetMapToBlank()
        {
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) { tc.SetMapToBlankAsync(); onComplete(); });
        }

        public void MoveMiniTo(IMiniature mini, Vector3 location)
        {
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) { tc.MoveToAsync(mini, location); onComplete(); });
        }

        public void RemoveAllMiniatures()
        {
            // Unlike most methods here, this one reaches the queue through the shared state
            // object.
            state.TabletopControllerQueue.Enqueue(delegate (ITabletopController tc, Action onComplete)
            {
                sceneManagerI.RemoveAllMiniaturesEnqueue(tc, onComplete, state);
            });
        }

        public void RemoveMini(IMiniature mini)
        {
            SafeDebug.Log("SceneManager.RemoveMini()");
            state.TabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) { 
                state.MiniatureManager.RemoveAsync(mini, tc, onComplete); });
        }

        /// <summary>
        /// Runs straight away rather than through the queue, so it does not wait behind pending
        /// tabletop work.
        /// </summary>
        public void RenameMini(string name, IMiniature mini)
        {
            sceneManagerI.RenameMiniature(name, mini, state);
        }

        /// <summary>
        /// chosenLocally, isInitialPlacement and showExtents are passed through unchanged, together
        /// with the controller the queue supplies.
        /// </summary>
        public void ReplaceMap(ReplaceMapEventArgs me, bool chosenLocally, 
                               bool isInitialPlacement, bool showExtents)
        {
            SafeDebug.Log("SceneManager.ReplaceMap()");
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) { sceneManagerI.ReplaceMap(me, chosenLocally, 
                isInitialPlacement, showExtents, tc, onComplete, state); });
        }

        /// <summary>
        /// Runs immediately and does not touch the queue.
        /// </summary>
        public void RepositionLabels()
        {
            sceneManagerI.RepositionLabels(state);
        }

        private void RespawnOrphanedMinis()
        {
            SafeDebug.Log("SceneManager.RespawnOrphanedMinis()");
            sceneManagerI.RespawnOrphanedMinis(state);
        }

        private void OnMiniatureLockChanged(Guid id, bool locked)
        {
            if (MiniatureLockChanged != null)
            {
                MiniatureLockChanged(id, locked);
            }
        }

        /// <summary>
        /// Runs only on the master client, so each disconnect triggers the respawn once and not
        /// once per client.
        /// </summary>
        private void OnOtherPlayerDisconnected()
        {
            // We only respawn orphaned minis if we're the master client,
            // so that we don't send multiple messages to do the same thing,
            // which would be a complete waste of time.
            if (PhotonNetwork.isMasterClient)
            {
                RespawnOrphanedMinis();
            }
        }

        private void OnCreatedGame()
        {
        }

        /// <summary>
        /// Queued rather than run directly, so the blank map is set after any tabletop work that is
        /// already waiting.
        /// </summary>
        private void OnJoiningGame()
        {
            tabletopControllerQueue.Enqueue(delegate (ITabletopController tc, Action onComplete)
            {
                tc.SetMapToBlankAsync();
                onComplete();
            });
        }

        /// <summary>
        /// Adds nine pieces one after another: each add starts in the previous add's completion
        /// callback, and the caller's onComplete is handed only to the last one. All spawn at
        /// height 3. The first four are locked, the rest are not, and the fifth has size 2 where
        /// the others have 1.
        /// </summary>
        private void SetUpDefaultMiniaturesAsync(ITabletopController tabletopController, Action onComplete)
        {
            AddBoardPieceEventArgs grigorArgs = new AddBoardPieceEventArgs(new Guid("506855f2-156f-470a-bfad-17698c028b7e"), 1,
                                                                                eBoardPieceFormFactor.Card, "Grigor",
                                                                                /*invisible*/ false,
                                                                                /*locked*/ true);
            AddMiniatureAt(grigorArgs, new Vector3(-3.5f, 3f, 2.5f), tabletopController, delegate()
            {

                AddBoardPieceEventArgs kanitharArgs = new AddBoardPieceEventArgs(new Guid("173e060e-5de3-44dd-8482-38bc773c71df"), 1,
                                                                                    eBoardPieceFormFactor.Card, "Kanithar",
                                                                                    /*invisible*/ false,
                                                                                    /*locked*/ true);
                AddMiniatureAt(kanitharArgs, new Vector3(-4.5f, 3f, 0.5f), tabletopController, delegate()
                {

                    AddBoardPieceEventArgs bruenorArgs = new AddBoardPieceEventArgs(new Guid("827b7554-0606-4474-96a4-3c70553fddfb"), 1,
                                                                                        eBoardPieceFormFactor.Card, "Bruenor",
                                                                                        /*invisible*/ false,
                                                                                        /*locked*/ true);
                    AddMiniatureAt(bruenorArgs, new Vector3(-7.5f, 3f, 1.5f), tabletopController, delegate()
                    {

                        AddBoardPieceEventArgs naivaraArgs = new AddBoardPieceEventArgs(new Guid("5b3a9b78-2acf-4a16-afb3-19d806fa77a3"), 1,
                                                                                            eBoardPieceFormFactor.Card, "Naivara",
                                                                                            /*invisible*/ false,
                                                                                            /*locked*/ true);
                        AddMiniatureAt(naivaraArgs, new Vector3(-5.5f, 3f, 1.5f), tabletopController, delegate()
                        {

                            AddBoardPieceEventArgs ogreArgs = new AddBoardPieceEventArgs(new Guid("5fa5f83a-d4a8-40f6-b9e9-282fac89f145"), 2,
                                                                                            eBoardPieceFormFactor.Card, "Ogre",
                                                                                            /*invisible*/ false,
                                                                                            /*locked*/ false);
                            AddMiniatureAt(ogreArgs, new Vector3(2f, 3f, 1f), tabletopController, delegate()
                            {

                                AddBoardPieceEventArgs hobLeaderArgs = new AddBoardPieceEventArgs(new Guid("2d94da21-fc45-429e-8276-8ccf01f7115a"), 1,
                                                                                                     eBoardPieceFormFactor.Card, "Hobgoblin Leader",
                                                                                                     /*invisible*/ false,
                                                                                                     /*locked*/ false);
                                AddMiniatureAt(hobLeaderArgs, new Vector3(4.5f, 3f, 1.5f), tabletopController, delegate()
                                {

                                    AddBoardPieceEventArgs hobArcherArgs = new AddBoardPieceEventArgs(new Guid("5568aef1-e5ec-4de7-a4a3-55f479208d9c"), 1,
                                                                                                         eBoardPieceFormFactor.Card, "Hobgoblin Archer",
                                                                                                         /*invisible*/ false,
                                                                                                         /*locked*/ false);
                                    AddMiniatureAt(hobArcherArgs, new Vector3(1.5f, 3f, -2.5f), tabletopController, delegate()
                                    {

                                        AddBoardPieceEventArgs hobMaraArgs = new AddBoardPieceEventArgs(new Guid("627310d2-d3f7-40cb-bed8-7931772bbbff"), 1,
                                                                                                         eBoardPieceFormFactor.Card, "Hobgoblin Marauder",
                                                                                                         /*invisible*/ false,
                                                                                                         /*locked*/ false);
                                        AddMiniatureAt(hobMaraArgs, new Vector3(0.5f, 3f, 0.5f), tabletopController, delegate()
                                        {

                                            AddBoardPieceEventArgs hobSoldierArgs = new AddBoardPieceEventArgs(new Guid("a169c24a-ca36-410b-a760-e6762a770bb2"), 1,
                                                                                                                 eBoardPieceFormFactor.Card, "Hobgoblin Soldier",
                                                                                                                 /*invisible*/ false,
                                                                                                                 /*locked*/ false);
                                            // The innermost add gets the caller's onComplete,
                                            // which ends the whole chain.
                                            AddMiniatureAt(hobSoldierArgs, new Vector3(1.5f, 3f, 3.5f), tabletopController, onComplete);

                                        });
                                    });

                                });
                            });
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Resets the camera inside the queued item, then uses the built-in map if the asset
        /// collection has it. The found-map path replaces the fog map, reveals it all, then adds
        /// the minis; otherwise only the minis are added. Both paths finish with the scene
        /// parameters before completing.
        /// </summary>
        private void SetUpDefaultScene()
        {
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tabletopController, Action onComplete) 
            {
                SafeDebug.Log("SceneManager setting up default scene");
                cameraController.SetPositionAndTarget(DefaultCameraPosition, DefaultCameraTarget);
                MapAsset mapAsset;
                Guid assetId = Guid.Empty;
                assetId = new Guid("312d2a85-3b8c-45b1-809d-c28c3d0c09a8");

                // If the map asset is missing, the fog map replacement and reveal are skipped, but
                // the minis and parameters still run.
                if (maps.TryGetAsset(assetId, out mapAsset))
                {
                    fogOfWar.ReplaceMap(new ReplaceMapEventArgs(mapAsset.AssetID, mapAsset.OffsetInSquares, 
                        mapAsset.SizeInSquares, mapAsset.FriendlyName), 
                        true, false, false, tabletopController, delegate()
                    {
                        fogOfWar.RevealAll(tabletopController, delegate()
                        {
                            SetUpDefaultMiniaturesAsync(tabletopController, delegate()
                            {
                                SetUpDefaultSceneParameters(tabletopController);
                                onComplete();
                            });
                        });
                    });
                }
                else
                {
                    SetUpDefaultMiniaturesAsync(tabletopController, delegate()
                    {
                        SetUpDefaultSceneParameters(tabletopController);
                        onComplete();
                    });
                }
            });
        }

        private void SetUpDefaultSceneParameters(ITabletopController tabletopController)
        {
            // Runs after all minis exist, so every piece is turned toward the default camera.
            tabletopController.FaceMinisTowardCameraIfNecessary();
            sceneManagerI.SetViewType(tabletopController, state);
            // Marks the tabletop as in use, so nothing later tries to set the map to blank.
            tabletopController.IsClear = false;                    // So we don't try to set the map to blank
            state.MapWasReplacedWhileTabletopClear = false;         // This really belongs to the network manager
        }

        /// <summary>
        /// Takes one of three paths: a JSON scene under kScene, else the old XML tabletop when
        /// StateWasSaved exists, else the default scene. A JSON string that fails TryDeserialize
        /// also falls back to the default scene. In the old path the camera is restored first, but
        /// if the Tabletop string is empty the default scene runs and its queued item moves the
        /// camera back to the defaults.
        /// </summary>
        public void Load()
        {
            SafeDebug.Log("SceneManager.Load()");
            string scene = prefs.GetString(kScene, string.Empty);
            if (!string.IsNullOrEmpty(scene))
            {
                SafeDebug.Log("Restoring state with scene: " + scene);
                var savedScene = new SerializableScene();

                object json = Json.Deserialize(scene);

                // TryDeserialize is given the JSON tree from MiniJSON and the shared JSON helper,
                // and reports success as a bool instead of throwing.
                if (savedScene.TryDeserialize(json, state.JSONHelper))
                {
                    sceneManagerI.ClearTabletopThenLoadScenario(savedScene, state);
                }
                else
                {
                    SafeDebug.LogError("Failed to load scene from prefs.");
                    SetUpDefaultScene();
                }
            }
            else
            {
                SafeDebug.Log("Restoring state old style.");
                if (prefs.HasKey(StateWasSavedKey))
                {
                    SafeDebug.Log("State was saved key is present.");
                    // restore camera position and orientation
                    Vector3 position = prefs.GetVector3(CameraPositionKey, DefaultCameraPosition);
                    Vector3 target = prefs.GetVector3(CameraTargetKey, DefaultCameraTarget);
                    cameraController.SetPositionAndTarget(position, target);

                    // restore map, minis and drawing
                    string serialisedTabletop = prefs.GetString(TabletopKey, string.Empty);
                    if (serialisedTabletop.Length > 0)
                    {
                        SafeDebug.Log("serialised tabletop length > 0");
                        

                        SafeDebug.Log("Loading tabletop from: " + serialisedTabletop);
                        // Deserialization happens right away, before anything is queued. Malformed
                        // XML makes Deserialize throw; the finally disposes the reader and the
                        // exception leaves Load.
                        XmlSerializer serialiser = new XmlSerializer(typeof(SerializableTabletop));
                        TextReader reader = new StringReader(serialisedTabletop);
                        SerializableTabletop serializedTabletop;
                        try
                        {
                            serializedTabletop = (SerializableTabletop)serialiser.Deserialize(reader);
                        }
                        finally
                        {
                            if (reader != null)
                            {
                                reader.Dispose();
                            }
                        }
                        tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) 
                        { 
                            // Rotations are loaded from the saved data, and the view type is
                            // refreshed before the queue item completes.
                            sceneManagerI.Load(serializedTabletop, /*loadRotations*/ true, tc, delegate()
                            {
                                // Face minis towards camera, and also set up their shadows
                                SafeDebug.Log(SafeDebug.eRichTextColour.orange, "SceneManager.Load() Facing minis toward camera if necessary.");
                                sceneManagerI.SetViewType(tc, state);
                                onComplete();
                            }, state);
                        });
                    }
                    else
                    {
                        SetUpDefaultScene();
                    }
                }
                else
                {
                    SetUpDefaultScene();
                }
            }
        }

        /// <summary>
        /// Clears and loads straight away; it does not go through this class's queue.
        /// </summary>
        public void LoadScenario(SerializableScene scenario)
        {
            sceneManagerI.ClearTabletopThenLoadScenario(scenario, state);
        }

        public void Save(bool overrideToUseForegroundProcessing)
        {
            SafeDebug.Log("SceneManager.Save()");
            // Queued so that the save sees the tabletop after all earlier queued changes have been
            // applied.
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) 
            { 
                sceneManagerI.Save(kScene, overrideToUseForegroundProcessing, tc, onComplete, state); 
            });
        }

        /// <summary>
        /// Both reading and writing go straight to the camera controller's rendering flag.
        /// </summary>
        public bool CameraIsEnabled
        {
            get { return cameraController.RenderingIsEnabled; }

            // Get or set whether rendering is enabled for the main camera. The cameraController
            // has to be kept informed here as well, otherwise it revs away to infinity.
            set { cameraController.RenderingIsEnabled = value; }
        }

        /// <summary>
        /// Elevation changes can move the view into or out of top-down, so this refreshes the view
        /// type as well as facing the minis. The rotate, move, translate and zoom calls below only
        /// turn the minis.
        /// </summary>
        public void ElevateCameraBy(float degrees)
        {
            cameraController.ElevateBy(degrees);
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) 
            {
                // View type may have changed, so flow that out to mini/fog components
                sceneManagerI.SetViewType(tc, state);

                // Everything else may change as well, so flow it all out ...
                tc.FaceMinisTowardCameraIfNecessary();
                onComplete();
            });
        }

        /// <summary>
        /// The camera moves at once; only turning the minis to face it waits in the queue.
        /// </summary>
        public void RotateCameraAround(Vector2 centreOfRotation, float degrees)
        {
            cameraController.RotateCameraAround(centreOfRotation, degrees);
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) 
            { 
                tc.FaceMinisTowardCameraIfNecessary(); 
                onComplete(); 
            });
        }

        public void RotateCameraAroundTarget(float degrees)
        {
            cameraController.RotateCameraAroundTarget(degrees);
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) 
            { 
                tc.FaceMinisTowardCameraIfNecessary(); 
                onComplete(); 
            });
        }

        public void MoveCameraToTarget(Vector2 target)
        {
            cameraController.MoveCameraToTarget(target);
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) 
            { 
                tc.FaceMinisTowardCameraIfNecessary(); 
                onComplete(); 
            });
        }

        /// <summary>
        /// Unlike the other camera commands, this queues no follow-up on the tabletop.
        /// </summary>
        public void SendCameraHome()
        {
            SafeDebug.Log("SceneManager.SendCameraHome()");
            cameraController.SendHome();
        }

        /// <summary>
        /// Clamps the height to twice the main camera's near clip plane. Example: a near clip of
        /// 0.3 gives 0.6, so y = 0.2 and y = 0.6 both become 0.6, while y = 0.7 stays. Camera.main
        /// must exist here.
        /// </summary>
        public void SetCameraPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            // If the nearclip plane is too close then we can't see what we're doing, so block setting of a 
            // camera position that will require that, and go from there.
            float minElevation = Camera.main.nearClipPlane * 2;         // Must not be equal to the nearclip plane height
            if (position.y <= minElevation)
            {
                position.y = minElevation;
            }

            // The clamped position is what reaches the camera controller, and then the view type
            // and mini facing are refreshed in the queue.
            cameraController.SetPositionAndRotation(position, rotation);
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete)
            {
                // View type may have changed, so flow that out to mini/fog components
                sceneManagerI.SetViewType(tc, state);

                // And other things too
                tc.FaceMinisTowardCameraIfNecessary();
                onComplete();
            });
        }

        /// <summary>
        /// Same reset as the default scene's camera step, followed by a view-type refresh and mini
        /// facing.
        /// </summary>
        public void SetCameraToDefaultPosition()
        {
            cameraController.SetPositionAndTarget(DefaultCameraPosition, DefaultCameraTarget);
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) 
            {
                sceneManagerI.SetViewType(tc, state);
                tc.FaceMinisTowardCameraIfNecessary(); 
                onComplete(); 
            });
        }

        public void TranslateCameraHorizontallyBy(Vector2 translation)
        {
            cameraController.TranslateHorizontallyBy(translation);
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) 
            { 
                tc.FaceMinisTowardCameraIfNecessary(); 
                onComplete(); 
            });
        }

        /// <summary>
        /// As with the other camera commands, the zoom applies at once and the minis are turned to
        /// the new view through the queue.
        /// </summary>
        public void ZoomCameraOut(float zoomOut)
        {
            cameraController.ZoomOut(zoomOut);
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, Action onComplete) 
            { 
                tc.FaceMinisTowardCameraIfNecessary(); 
                onComplete(); 
            });
        }
    }
}
