/*
 * Controls the saved-scenarios screen. It loads a scenario into the scene, saves the current scene
 * as a new scenario, and saves the scenario list again after removals and renames. Storage and
 * scene work is asynchronous and reports back through callbacks. Saves, removals and renames run
 * inside a wait controller: it calls a worker delegate with succeed and fail callbacks, and this
 * class hands follow-up work such as list refreshes and failure alerts to mainThreadTasksQueue.
 * Leaving, or loading a scenario successfully, creates a new play screen that slides in beneath
 * while this one slides out to the bottom.
 */
using System;
using DraleVik;
using TorvaTia;
using ZalraDor;
using UnityEngine;
using DraleVik.Session;

public class ScenariosViewController : VisualOnlyViewControllerTabletop, IBackViewController, IScenariosViewController
{
    #region Private members
    private IApplicationWrapper applicationWrapper;
    private IGameAuthority gameAuthority;
    private IGuidWrapper guidWrapper;
    private IJSONHelper jsonHelper;
    private IMainThreadTasksQueue mainThreadTasksQueue;
    private IThumbnailedItemUserCollection<ScenariosItemUser> scenarios;
    private ISceneManager sceneManager;
    private IStorage storage;
    /// <summary>
    /// Snapshot of the scene taken by PlayingMainViewController.ShowScenarios before this screen
    /// opened; it becomes the thumbnail of each scenario saved through OnNewScenario.
    /// </summary>
    private Texture2D thumbnail;
    private ITimeWrapper timeWrapper;
    #endregion

    #region Constructor
    public ScenariosViewController(
        IViewControllerFactoryTabletop vcf,
        IViewScenarios scenariosView,
        IApplicationWrapper applicationWrapper,
        IGameAuthority gameAuthority,
        IGuidWrapper guidWrapper,
        IJSONHelper jsonHelper,
        IMainThreadTasksQueue mainThreadTasksQueue,
        IThumbnailedItemUserCollection<ScenariosItemUser> scenarios,
        ISceneManager sceneManager,
        IStorage storage,
        Texture2D thumbnail,
        ITimeWrapper timeWrapper)
        : base(vcf)
    {
        this.applicationWrapper = applicationWrapper;
        this.gameAuthority = gameAuthority;
        this.guidWrapper = guidWrapper;
        this.jsonHelper = jsonHelper;
        this.mainThreadTasksQueue = mainThreadTasksQueue;
        this.scenarios = scenarios;
        this.sceneManager = sceneManager;
        this.storage = storage;
        this.thumbnail = thumbnail;
        this.timeWrapper = timeWrapper;
    }
    #endregion

    #region Public methods
    public void OnBack()
    {
        SafeDebug.Log("ScenariosViewController.OnBack()");
        
        // A fresh play controller is built instead of reusing the old one; its constructor
        // re-enables the camera and reloads the textures cleared when the play screen left.
        nextViewController = viewControllerFactoryTabletop.CreatePlayingMainViewController();
        nextViewController.StartTransitionInBeneath();
        StartTransitionOutToBottom();
    }

    public void OnLoadScenario(Guid assetID)
    {
        SafeDebug.Log("ScenariosViewController.OnLoadScenario(" + assetID.ToString() + ")");

        ScenariosItemUser scenario;
        // An unknown id goes straight to the "Scenario not found." alert and skips the storage
        // read.
        if (scenarios.TryGetItem(assetID, out scenario))
        {
            string path = scenario.GetBigJsonDataSavePath();

            // The scenario's stored JSON is read asynchronously; either the text callback or the
            // error callback runs, and each can replace nextViewController.
            storage.ReadTextAsync(path, (json) =>
            {
                SafeDebug.Log("Loaded scenario text: " + json);
                // MiniJSON turns the text into a plain object graph, and
                // SerializableScene.TryDeserialize then decides whether that graph is a usable
                // scene.
                object obj = MiniJSON.Json.Deserialize(json);
                SerializableScene serializableScene = new SerializableScene();
                if (serializableScene.TryDeserialize(obj, jsonHelper))
                {
                    // Loading rules: a multiplayer player can never load, a multiplayer GM can
                    // load only scenarios saved with IsGM set, and any other authority loads
                    // anything. For example, a GM choosing a scenario whose IsGM is false gets the
                    // second alert, and the scene is not changed.
                    if (gameAuthority.Current == GameAuthority.eKind.MultiplayerPlayer)
                    {
                        // A single-button alert: the second button label is empty and its action
                        // does nothing.
                        nextViewController = viewControllerFactoryTabletop.CreateAlertOnTopViewController(
                            this, 
                            "When in a multiplayer game, only the GM can load scenarios.", 
                            "Dismiss", 
                            () => { 
                                // Nothing to do.
                            }, 
                            string.Empty, 
                            () => { 
                                // Nothing to do.
                            }
                        );
                        nextViewController.StartTransitionInInstant();
                    }
                    else if (gameAuthority.Current == GameAuthority.eKind.MultiplayerGM && !serializableScene.IsGM)
                    {
                        nextViewController = viewControllerFactoryTabletop.CreateAlertOnTopViewController(
                            this, 
                            "Can't load this scenario when you're the GM in a multiplayer game, because you were a player when you saved it.", 
                            "Dismiss", 
                            () => { 
                                // Nothing to do.
                            }, 
                            string.Empty, 
                            () => { 
                                // Nothing to do.
                            }
                        );
                        nextViewController.StartTransitionInInstant();
                    }
                    else
                    {
                        // The scene is loaded before the play controller is created, so the new
                        // play screen opens on the loaded scenario.
                        sceneManager.LoadScenario(serializableScene);

                        nextViewController = viewControllerFactoryTabletop.CreatePlayingMainViewController();
                        nextViewController.StartTransitionInBeneath();
                        StartTransitionOutToBottom();
                    }
                }
                else
                {
                    SafeDebug.LogError("Failed to deserialize the scenario data.");
                    // Failed parsing leaves the scene untouched and shows an alert over this
                    // screen; a null second label and action mean only Dismiss is offered.
                    nextViewController = viewControllerFactory.CreateAlertOnTopViewController(
                        this,
                        "Failed to deserialize the scenario data.",
                        "Dismiss",
                        () => { 
                            // Nothing to do.
                        },
                        null, null);
                    nextViewController.StartTransitionInInstant();
                }
            },
            (errorDescription) =>
            {
                SafeDebug.LogError("Load of scenario data failed.");
                // The storage error text is appended to the message so the user sees why the read
                // failed.
                nextViewController = viewControllerFactory.CreateAlertOnTopViewController(
                    this,
                    "Failed to load data for scenario. " + errorDescription,
                    "Dismiss",
                    () => { 
                        // Nothing to do.
                    },
                    null, null);
                nextViewController.StartTransitionInInstant();
            });
        }
        else
        {
            nextViewController = viewControllerFactory.CreateAlertOnTopViewController(
                this,
                "Scenario not found.",
                "Dismiss",
                () => { 
                    // Nothing to do.
                },
                null, null);
            nextViewController.StartTransitionInInstant();
        }
    }

    public void OnNewScenario()
    {
        SafeDebug.Log("ScenariosViewController.OnNewScenario()");

        // The wait overlay calls SaveScenario with its own success and failure callbacks. Success
        // queues a list refresh, failure queues an alert, and both run later through
        // mainThreadTasksQueue.
        nextViewController = viewControllerFactoryTabletop.CreateWaitOnTopViewController(
            "Saving...", 
            this, 
            SaveScenario, 
            // On succeeded.
            () =>
            {
                SafeDebug.Log(SafeDebug.eRichTextColour.orange, "Save of new scenario completed, queueing Changed().");
                mainThreadTasksQueue.Enqueue(() =>
                {
                    SafeDebug.Log(SafeDebug.eRichTextColour.orange, "Save of new scenario completed, calling Changed().");
                    scenarios.Changed();
                });
            }, 
            // On failed.
            (errorDescription) =>
            {
                mainThreadTasksQueue.Enqueue(() =>
                {
                    nextViewController = viewControllerFactory.CreateAlertOnTopViewController(
                        this,
                        "Save of scenarios failed. " + errorDescription,
                        "Dismiss",
                        () => { 
                            // Nothing to do.
                        },
                        null, null);
                    nextViewController.StartTransitionInInstant();
                });
            }
        );
        nextViewController.StartTransitionInInstant();
    }

    private void SaveScenario(Action onSucceeded, Action<string> onFailed)
    {
        SafeDebug.Log("ScenariosViewController.SaveScenario()");

        // Builds a scenario in three async steps: get the map name, create the item, then get the
        // scene's JSON form and save it. onSucceeded or onFailed comes only from the final save.
        sceneManager.GetMapNameAsync((mapName) =>
        {
            SafeDebug.Log("ScenariosViewController.SaveScenario() got map name.");

            // Each save gets a new id, so saving the same scene twice creates two separate
            // scenarios.
            Guid id = guidWrapper.NewGuid();

            // The same UTC instant is passed for both timestamps. The name, however, uses local
            // time from DateTime.Now.
            DateTime now = timeWrapper.UTCNow();
            ScenariosItemUser scenario = new ScenariosItemUser(
                id,
                now,
                now,
                mapName + Uri.EscapeDataString(" " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString()),
                applicationWrapper,
                jsonHelper,
                storage,
                timeWrapper);

            SafeDebug.Log("ScenariosViewController.SaveScenario() about to get JSONable.");

            sceneManager.JSONableAsync(
                (jsonable) =>
                {
                    SafeDebug.Log("ScenariosViewController.SaveScenario() got JSONable.");
                    // Saves the new item together with the captured thumbnail and the scene JSON,
                    // and passes the wait controller's callbacks through unchanged.
                    scenarios.SaveUserItemAsync(scenario, thumbnail, jsonable, jsonHelper, onSucceeded, onFailed);
                }
            );
        });
    }

    public void OnRemoveScenario(Guid assetID)
    {
        SafeDebug.Log(SafeDebug.eRichTextColour.orange, "ScenariosViewController.OnRemoveScenario()");

        // We should be in a different call now, with no locks, so we 
        // should be able to do this as soon as we can. Queueing it on
        // the main thread makes sure that the view change has happened.
        mainThreadTasksQueue.Enqueue(
            () =>
            {
                SafeDebug.Log(SafeDebug.eRichTextColour.orange, "ScenariosViewController.OnRemoveScenario() running functionality queued on main thread.");

                nextViewController = viewControllerFactoryTabletop.CreateWaitOnTopViewController(
                    "Removing...",
                    this,
                    delegate(Action onSucceeded, Action<string> onFailed)
                    {
                        // Removal first, then the whole list is saved; success is reported only
                        // after both finish. A failed list save reaches onFailed, and the remove
                        // call is given only a completion callback.
                        scenarios.RemoveUserItemAsync(assetID, () =>
                        {
                            SafeDebug.Log("ScenariosViewController.OnRemoveScenario() remove completed.");
                            scenarios.SaveUserItemsAsync(jsonHelper, () =>
                            {
                                SafeDebug.Log("ScenariosViewController.OnRemoveScenario() save completed.");
                                onSucceeded();
                            }, onFailed);
                        });
                    },
                    // On succeeded
                    () =>
                    {
                        // Nothing to do.
                    },
                    // On failed
                    (errorDescription) =>
                    {
                        // The failure alert is queued onto the main thread because the callback
                        // may arrive from the async storage work.
                        mainThreadTasksQueue.Enqueue(() =>
                        {
                            nextViewController = viewControllerFactory.CreateAlertOnTopViewController(
                                this,
                                "Failed to save scenarios after removing one. " + errorDescription,
                                "Dismiss",
                                () => { 
                                    // Nothing to do.
                                },
                                null, null);
                            nextViewController.StartTransitionInInstant();
                        });
                    }
                );
                nextViewController.StartTransitionInInstant();
            }
        );
    }

    public void OnRenamedScenario()
    {
        SafeDebug.Log(SafeDebug.eRichTextColour.orange, "ScenariosViewController.OnRenamedScenario()");
        // The list is refreshed at once so the new name shows while the save is still running; the
        // save itself is queued on the main thread under a wait overlay.
        scenarios.Changed();
        mainThreadTasksQueue.Enqueue(
            () =>
            {
                nextViewController = viewControllerFactoryTabletop.CreateWaitOnTopViewController(
                    "Saving...",
                    this,
                    delegate(Action onSucceeded, Action<string> onFailed)
                    {
                        // Saves the whole list again to store the rename, and signals success only
                        // after that save completes.
                        scenarios.SaveUserItemsAsync(jsonHelper, () =>
                            {
                                SafeDebug.Log("ScenariosViewController.OnRenamedScenario() save completed.");
                                onSucceeded();
                            }, onFailed);
                    },
                    () => 
                    { 
                        // Nothing to do.
                    },
                    // On failed
                    (errorDescription) =>
                    {
                        mainThreadTasksQueue.Enqueue(() =>
                        {
                            nextViewController = viewControllerFactory.CreateAlertOnTopViewController(
                                this,
                                "Failed to save scenarios after rename. " + errorDescription,
                                "Dismiss",
                                () => { 
                                    // Nothing to do.
                                },
                                null, null);
                            nextViewController.StartTransitionInInstant();
                        });
                    }
                );
                nextViewController.StartTransitionInInstant();
            }
        );
    }
    #endregion
}
