/*
 * Loads, saves and edits a tabletop scene as chains of callbacks. Each step takes an
 * ITabletopController and an onComplete action, and it calls onComplete only when its asynchronous
 * work is done, so the steps run strictly one after another. Entry points that take only a state
 * wrap their work in an action on state.TabletopControllerQueue, which supplies the controller and
 * the completion callback. A load runs in this order: minis are removed, then camera, view and
 * settings are restored, then the map and fog are restored, then minis are added one by one. A
 * save turns the tabletop into a JSON-ready object, serialises it with MiniJSON and writes it to
 * prefs, either inline or on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ZalraDor;

public class SceneManagerInternal {
    /// <summary>
    /// The state argument is not kept; every method takes its own SceneManagerState instead.
    /// </summary>
    public SceneManagerInternal(SceneManagerState state) { }

    /// <summary>
    /// Walks the list by recursion and advances only inside the AddAsync callback, so minis are
    /// added one at a time in list order. Entries with an empty Guid, or a Guid already recorded,
    /// are skipped synchronously. For example, [A, empty, A] adds A once, skips the other two, then
    /// calls onComplete. An empty list calls onComplete at once.
    /// </summary>
    public void AddMiniaturesAsync(List<SerializableBoardPiece> sbpList, int index, List<Guid> boardPiecesAlreadyLoaded, ITabletopController tabletopController, Action onComplete, SceneManagerState state) {
        if (index < sbpList.Count) {
            var sbp = sbpList[index];
            if (sbp.Guid != Guid.Empty && !boardPiecesAlreadyLoaded.Contains(sbp.Guid)) {
                state.MiniatureManager.AddAsync(sbp.Location, sbp.Rotation, sbp.AssetID, sbp.Size, sbp.NameEscapedAsUriData(), sbp.Invisible, sbp.Locked, tabletopController, () => {
                    // The Guid is recorded only after the add has finished, so later duplicates in
                    // the same list are skipped.
                    boardPiecesAlreadyLoaded.Add(sbp.Guid);
                    AddMiniaturesAsync(sbpList, index + 1, boardPiecesAlreadyLoaded, tabletopController, onComplete, state);
                });
            } else {
                AddMiniaturesAsync(sbpList, index + 1, boardPiecesAlreadyLoaded, tabletopController, onComplete, state);
            }
        } else {
            onComplete();
        }
    }

    /// <summary>
    /// The queued action receives the queue's own onComplete and passes it down the whole chain, so
    /// the queue moves on only after the full load ends.
    /// </summary>
    public void ClearTabletopThenLoadScenario(SerializableScene scenario, SceneManagerState state) {
        SafeDebug.Log("SceneManagerInternal.LoadSceanrio()");
        state.TabletopControllerQueue.Enqueue(new AsyncQueue<ITabletopController>.AsyncQueueAction((tc, onComplete) => {
            // GM roles keep locked minis and remove only unlocked ones; every other role clears
            // all minis before loading.
            if (state.GameAuthority.Current == GameAuthority.eKind.MultiplayerGM || state.GameAuthority.Current == GameAuthority.eKind.StandaloneGM) {
                state.MiniatureManager.RemoveAllUnlockedAsync(tc, () => { LoadScenario(scenario, tc, onComplete, state); });
            } else {
                state.MiniatureManager.RemoveAllAsync(tc, () => { LoadScenario(scenario, tc, onComplete, state); });
            }
        }));
    }
    /// <summary>
    /// Runs synchronously: the escaped map name is delivered first, then onComplete fires.
    /// </summary>
    public void GetMapNameAsync(Action<string> onGotEscapedMapName, ITabletopController tabletopController, Action onComplete, SceneManagerState state) {
        var name = tabletopController.MapArgs.EscapedName;
        onGotEscapedMapName(name);
        onComplete();
    }
    /// <summary>
    /// Builds a SerializableScene from the current tabletop, camera, settings and GM status, then
    /// converts it with JSONable. With the override set, the conversion runs on the calling thread.
    /// Otherwise it runs on the thread pool, and both callbacks are posted through
    /// state.MainThreadTasks.
    /// </summary>
    public void JSONableAsync(bool overrideToUseForegroundProcessing, Action<object> onJSONable, ITabletopController tabletopController, Action onComplete, SceneManagerState state) {
        tabletopController.GetSerializableTabletopAsync(sTabletop => {
            // Both the multiplayer GM role and the standalone GM role count as GM.
            var isGM = (state.GameAuthority.Current == GameAuthority.eKind.MultiplayerGM) || (state.GameAuthority.Current == GameAuthority.eKind.StandaloneGM);
            var serializableScene = new SerializableScene(state.CameraController, isGM, state.Settings, sTabletop);
            if (overrideToUseForegroundProcessing) {
                var jsonable = serializableScene.JSONable(state.JSONHelper);
                onJSONable(jsonable);
                onComplete();
            } else {
                state.ThreadPool.QueueUserWorkItem(stateNotUsed => {
                    var jsonable = serializableScene.JSONable(state.JSONHelper);
                    state.MainThreadTasks.Enqueue(() => {
                        onJSONable(jsonable);
                        onComplete();
                    });
                });
            }
        });
    }
    /// <summary>
    /// Clears the map first. The camera is restored before SetViewType because SetViewType reads
    /// the camera's elevation to choose the top-down mode.
    /// </summary>
    void LoadScenario(SerializableScene scenario, ITabletopController tabletopController, Action onComplete, SceneManagerState state) {
        SafeDebug.Log("SceneManagerInternal.LoadSceanrio()");
        tabletopController.ClearMapEntirely();
        SafeDebug.Log(SafeDebug.eRichTextColour.normal, "Restoring camera to position: " + scenario.Camera.Position);
        state.CameraController.SetPositionAndRotation(scenario.Camera.Position, scenario.Camera.Rotation);
        SetViewType(tabletopController, state);
        // Only these four settings are copied from the scenario; the others keep their current
        // values.
        state.Settings.NameMinisWhenAdding = scenario.Settings.NameMinisWhenAdding;
        state.Settings.ShowGrid = scenario.Settings.ShowGrid;
        state.Settings.ShowMiniNames = scenario.Settings.ShowMiniNames;
        state.Settings.SnapToGrid = scenario.Settings.SnapToGrid;
        // The GM flag saved in the scenario is used here, not the current authority.
        Load(scenario.Tabletop, scenario.IsGM, tabletopController, onComplete, state);
    }
    /// <summary>
    /// If a map was chosen while the tabletop was clear, the saved map and fog are skipped and only
    /// minis are added, so the chosen map stays. Otherwise the saved map is restored, then its
    /// visible regions are revealed, then minis are added. Both paths set IsClear to false and
    /// reset the flag only after every mini is added.
    /// </summary>
    public void Load(SerializableTabletop serializedTabletop, bool isGM, ITabletopController tabletopController, Action onComplete, SceneManagerState state) {
        SafeDebug.Log(SafeDebug.eRichTextColour.normal, "SceneManagerInternal.Load()");
        var version = serializedTabletop.Version;
        if (state.MapWasReplacedWhileTabletopClear == false) {
            state.FogOfWar.ReplaceMap(new ReplaceMapEventArgs(serializedTabletop.map.AssetID, serializedTabletop.map.OffsetInSquares, serializedTabletop.map.SizeInSquares, serializedTabletop.map.NameEscapedAsUriData()), isGM, false, false, tabletopController, () => {
                var visiblePositions = new List<UnityEngine.Vector3>();
                // Grids add their position only when marked Visible; explicit visible positions
                // are appended after them.
                foreach (var mg in serializedTabletop.MapGrids) {
                    var v2 = mg.Version;
                    if (mg.Visible)
                        visiblePositions.Add(mg.Position);
                }
                foreach (var vap in serializedTabletop.VisibleRegions.Positions)
                    visiblePositions.Add(vap);
                var visibleAreas = new List<UnityEngine.Rect>();
                foreach (var sr in serializedTabletop.VisibleRegions.Areas) {
                    // Converts each saved rect field by field into a UnityEngine.Rect for the fog
                    // manager.
                    var uer = new UnityEngine.Rect(sr.xMin, sr.yMin, sr.width, sr.height);
                    visibleAreas.Add(uer);
                }
                SafeDebug.Log(SafeDebug.eRichTextColour.normal, "Visible positions: " + visiblePositions.Count + ", visible areas: " + visibleAreas.Count);
                RevealVisibleMapRegions(visibleAreas, visiblePositions, isGM, tabletopController, () => {
                    SafeDebug.Log("Board pieces: " + serializedTabletop.boardPieces.Count);
                    // A fresh list for each load, so duplicate Guids are filtered only within this
                    // tabletop's pieces.
                    var boardPiecesAlreadyLoaded = new List<Guid>();
                    AddMiniaturesAsync(serializedTabletop.boardPieces, 0, boardPiecesAlreadyLoaded, tabletopController, () => {
                        tabletopController.IsClear = false;
                        state.MapWasReplacedWhileTabletopClear = false;
                        onComplete();
                    }, state);
                }, state);
            });
        } else {
            SafeDebug.Log("Board pieces: " + serializedTabletop.boardPieces.Count);
            var boardPiecesAlreadyLoaded = new List<Guid>();
            AddMiniaturesAsync(serializedTabletop.boardPieces, 0, boardPiecesAlreadyLoaded, tabletopController, () => {
                tabletopController.IsClear = false;
                state.MapWasReplacedWhileTabletopClear = false;
                onComplete();
            }, state);
        }
    }
    public void LockMiniature(IMiniature mini, bool locked, ITabletopController tabletopController, Action onComplete, SceneManagerState state) {
        state.MiniatureManager.Lock(mini, locked, tabletopController, onComplete);
    }
    public void RemoveAllMiniaturesEnqueue(ITabletopController tabletopController, Action onComplete, SceneManagerState state) {
        state.MiniatureManager.RemoveAllAsync(tabletopController, onComplete);
    }
    public void RenameMiniature(string name, IMiniature mini, SceneManagerState state) {
        state.TabletopControllerQueue.Enqueue(new AsyncQueue<ITabletopController>.AsyncQueueAction((tc, onComplete) => {
            state.MiniatureManager.RenameAsync(mini, name, tc, onComplete);
        }));
    }
    /// <summary>
    /// GM roles first remove the unlocked minis and then replace the map; other roles replace the
    /// map straight away.
    /// </summary>
    public void ReplaceMap(ReplaceMapEventArgs me, bool chosenLocally, bool isInitialPlacement, bool showExtents, ITabletopController tabletopController, Action onComplete, SceneManagerState state) {
        if (state.GameAuthority.Current == GameAuthority.eKind.MultiplayerGM || state.GameAuthority.Current == GameAuthority.eKind.StandaloneGM) {
            state.MiniatureManager.RemoveAllUnlockedAsync(tabletopController, () => { ReplaceMapAfterMinisCleared(me, chosenLocally, isInitialPlacement, showExtents, tabletopController, onComplete, state); });
        } else {
            ReplaceMapAfterMinisCleared(me, chosenLocally, isInitialPlacement, showExtents, tabletopController, onComplete, state);
        }
    }
    void ReplaceMapAfterMinisCleared(ReplaceMapEventArgs me, bool chosenLocally, bool isInitialPlacement, bool showExtents, ITabletopController tabletopController, Action onComplete, SceneManagerState state) {
        // Records that the map changed while nothing was on the tabletop, so the next Load keeps
        // this map instead of restoring the saved one.
        if (tabletopController.IsClear) {
            state.MapWasReplacedWhileTabletopClear = true;
        }
        state.FogOfWar.ReplaceMap(me, chosenLocally, isInitialPlacement, showExtents, tabletopController, onComplete);
    }
    public void RepositionLabels(SceneManagerState state) {
        state.TabletopControllerQueue.Enqueue(new AsyncQueue<ITabletopController>.AsyncQueueAction((tc, onComplete) => {
            state.MiniatureManager.RepositionLabels(tc, onComplete);
        }));
    }
    /// <summary>
    /// Reveals areas first and grid positions second, and each stage is skipped when its list is
    /// empty. For example, 0 areas and 3 positions call only RevealGrids. When both lists are
    /// empty, a GM sees the whole map revealed and a non-GM gets no reveal.
    /// </summary>
    public void RevealVisibleMapRegions(List<UnityEngine.Rect> visibleAreas, List<UnityEngine.Vector3> visiblePositions, bool isGM, ITabletopController tabletopController, Action onComplete, SceneManagerState state) {
        if (visibleAreas.Count > 0 || visiblePositions.Count > 0) {
            if (visibleAreas.Count > 0) {
                state.FogOfWar.RevealAreas(visibleAreas, tabletopController, () => {
                    if (visiblePositions.Count > 0) {
                        state.FogOfWar.RevealGrids(visiblePositions, tabletopController, () => {
                            SafeDebug.LogWithTime("SceneManagerInternal.RevealVisibleMapRegions() complete.");
                            onComplete();
                        });
                    } else {
                        onComplete();
                    }
                });
            } else {
                state.FogOfWar.RevealGrids(visiblePositions, tabletopController, onComplete);
            }
        } else if (isGM) {
            state.FogOfWar.RevealAll(tabletopController, onComplete);
        } else {
            onComplete();
        }
    }
    public void RespawnOrphanedMinis(SceneManagerState state) {
        SafeDebug.Log("SceneManagerInternal.RespawnOrphanedMinis()");
        state.TabletopControllerQueue.Enqueue(new AsyncQueue<ITabletopController>.AsyncQueueAction((tc, onComplete) => {
            // The orphan list is fetched first, then respawned from index 0 with the queue's
            // onComplete.
            tc.GetOrphanedMinisAsync(orphanedMinis => {
                SpawnOrphanedMinis(orphanedMinis, 0, tc, onComplete, state);
            });
        }));
    }
    /// <summary>
    /// Skips the save when IsClear is set, but still calls onComplete. The stopwatch spans both the
    /// JSONable step and the MiniJSON step. JSONableAsync gets an empty completion; Save's own
    /// onComplete fires only after Prefs.Save.
    /// </summary>
    public void Save(string destinationKey, bool overrideToUseForegroundProcessing, ITabletopController tabletopController, Action onComplete, SceneManagerState state) {
        SafeDebug.Log("SceneManagerInternal.Save()");
        // If there is anything on the tabletop to save, ...
        if (tabletopController.IsClear == false) {
            SafeDebug.Log("SceneManagerInternal.Save() saving.");
            // Get an object that can be serialized to a Unity compatible JSON string.
            var sw = new Stopwatch();
            SafeDebug.Log("SceneManagerInternal.Save() starting serialization.");
            sw.Start();
            JSONableAsync(overrideToUseForegroundProcessing, jsonable => {
                SafeDebug.Log("SceneManagerInternal.Save() time to create JSONable scene: " + sw.ElapsedMilliseconds + "ms.");
                if (overrideToUseForegroundProcessing) {
                    var json = MiniJSON.Json.Serialize(jsonable);
                    SafeDebug.Log("SceneManagerInternal.Save() total time to serialize: " + sw.ElapsedMilliseconds + "ms.");
                    state.Prefs.SetString(destinationKey, json);
                    state.Prefs.Save();
                    sw.Stop();
                    SafeDebug.Log("SceneManagerInternal.Save() all complete after " + sw.ElapsedMilliseconds + "ms.");
                    onComplete();
                } else {
                    // Serialisation runs on the thread pool. The prefs writes and onComplete are
                    // posted through state.MainThreadTasks.
                    state.ThreadPool.QueueUserWorkItem((notUsed) => {
                        var json = MiniJSON.Json.Serialize(jsonable);
                        state.MainThreadTasks.Enqueue(() => {
                            state.Prefs.SetString(destinationKey, json);
                            state.Prefs.Save();
                            sw.Stop();
                            SafeDebug.Log("SceneManagerInternal.Save() all complete after " + sw.ElapsedMilliseconds + "ms.");
                            onComplete();
                        });
                    });
                }
            }, tabletopController, () => { }, state);
        } else {
            SafeDebug.Log("SceneManagerInternal.Save() not saving because the tabletop was clear.");
            onComplete();
        }
    }
    /// <summary>
    /// Uses a band around the threshold so small camera moves do not flip the mode. With 70 and 5,
    /// top-down turns off below 65 and turns on above 75. Between 65 and 75 the mode stays as it
    /// is, so 72 keeps whichever mode is current.
    /// </summary>
    public void SetViewType(ITabletopController tc, SceneManagerState state) {
        var currentElevation = state.CameraController.ElevationDegrees;
        if (tc.IsTopDownView) {
            if (currentElevation < (SceneManagerState.TopDownElevationThreshold - SceneManagerState.TopDownElevationHysteresis)) {
                tc.SetRenderIsTopDownView(false);
            }
        } else {
            if (currentElevation > (SceneManagerState.TopDownElevationThreshold + SceneManagerState.TopDownElevationHysteresis)) {
                tc.SetRenderIsTopDownView(true);
            }
        }
    }
    /// <summary>
    /// Each orphan is re-added with the same position, rotation, asset, size, label and flags. The
    /// old instance is removed only after that, and then the next index is processed. An empty list
    /// calls onComplete at once.
    /// </summary>
    void SpawnOrphanedMinis(List<IMiniature> orphanedMinis, int index, ITabletopController tabletopController, Action onComplete, SceneManagerState state) {
        SafeDebug.Log("SceneManagerInternal.SpawnOrphanedMinis()");
        if (index < orphanedMinis.Count) {
            var mini = orphanedMinis[index];
            state.MiniatureManager.AddAsync(mini.Position, mini.Rotation, mini.AssetID, mini.SizeCategory, mini.EscapedLabelText, mini.Invisible, mini.Locked, tabletopController, () => {
                state.MiniatureManager.RemoveAsync(mini, tabletopController, () => {
                    SpawnOrphanedMinis(orphanedMinis, index + 1, tabletopController, onComplete, state);
                });
            });
        } else {
            onComplete();
        }
    }
    public bool TryDeserialize(object jsonable, SceneManagerState state) {
        return false;
    }
}
