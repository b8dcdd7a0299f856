/*
 * Carries out adding, removing, locking and renaming miniatures, and repositioning their labels,
 * using services read from the MiniatureManagerState passed into each call. Apart from label
 * repositioning, each operation first informs the multiplayer side when in a game, then runs the
 * local reactor operation, which receives the caller's completion. OnCreatedGame queues a job that
 * reads the current miniatures, removes all of them and re-adds them one at a time. It then calls
 * SetClearAsync(false) and completes the queued job.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZalraDor;

/// <summary>
/// Application of business logic for MiniatureManager service
/// </summary>
public class MiniatureManagerInternal
{

    #region Variables

    #endregion

    #region Constructors

    public MiniatureManagerInternal(MiniatureManagerState state)
    {

    }

    #endregion

    #region Methods

    public void AddAsync(Vector3 position, Quaternion rotation, Guid assetID, int size, string escapedName, bool invisible, bool locked, ITabletopController tabletopController, Action onComplete, MiniatureManagerState state)
    {
        // A view ID is allocated even outside a game, so the local reactor always receives one.
        int photonViewId = state.PhotonNetwork.AllocateViewID();

        if (state.MultiplayerInfo.IsInGame)
        {
            state.MiniatureMultiplayer.Add(position, rotation, photonViewId, assetID, size, escapedName, invisible, locked);
        }

        state.MiniatureReactor.AddAsync(position, rotation, photonViewId, assetID, size, escapedName, invisible, locked, tabletopController, onComplete);
    }

    /// <summary>
    /// Adds one miniature per call and starts the next only from the previous add's completion.
    /// Example: three entries run indices 0, 1 and 2, then index 3 equals Count and onComplete
    /// runs. An empty list completes at once.
    /// </summary>
    public void AddManyAsync(List<SerializableBoardPiece> serializableMinis, int index, ITabletopController tabletopController, Action onComplete, MiniatureManagerState state)
    {
        if(index < serializableMinis.Count)
        {
            SerializableBoardPiece serializableMini = serializableMinis[index];
            AddAsync(serializableMini.Location, serializableMini.Rotation, serializableMini.AssetID, serializableMini.Size,
                serializableMini.NameEscapedAsUriData(), serializableMini.Invisible, serializableMini.Locked,
                tabletopController, () => AddManyAsync(serializableMinis, index + 1, tabletopController, onComplete, state), state);
        }
        else
        {
            onComplete();
        }
    }

    public void Lock(IMiniature mini, bool locked, ITabletopController tabletopController, Action onComplete, MiniatureManagerState state)
    {
        if (state.MultiplayerInfo.IsInGame)
        {
            state.MiniatureMultiplayer.Lock(mini, locked);
        }

        state.MiniatureReactor.Lock(mini.Guid, locked, tabletopController, onComplete);
    }

    /// <summary>
    /// The queued job's onComplete is called only at the very end of the chain, after
    /// SetClearAsync(false).
    /// </summary>
    public void OnCreatedGame(MiniatureManagerState state)
    {
        // serialise all the existing minis
        // remove all the existing ones
        // put them back on so they are shared with the game

        state.TabletopControllerQueue.Enqueue(
            delegate(ITabletopController tc, Action onComplete)
            {
                tc.GetSerializableMiniaturesListAsync(
                    delegate(List<SerializableBoardPiece> serializableMinis)
                    {
                        // The list has already been captured when RemoveAllAsync runs, so the
                        // removed miniatures can be re-added from it.
                        RemoveAllAsync(tc,
                            delegate()
                            {
                                AddManyAsync(serializableMinis, 0, tc,
                                    delegate()
                                    {
                                        tc.SetClearAsync(false);
                                        onComplete();
                                    },
                                    state
                                );
                            },
                            state
                        );
                    }
                );
            }
        );
    }

    public void RemoveAsync(IMiniature mini, ITabletopController tabletopController, Action onComplete, MiniatureManagerState state)
    {
        if (state.MultiplayerInfo.IsInGame)
        {
            state.MiniatureMultiplayer.Remove(mini);
        }

        state.MiniatureReactor.RemoveAsync(mini, tabletopController, onComplete);
    }

    public void RemoveAllAsync(ITabletopController tabletopController, Action onComplete, MiniatureManagerState state)
    {
        if (state.MultiplayerInfo.IsInGame)
        {
            state.MiniatureMultiplayer.RemoveAll();
        }

        state.MiniatureReactor.RemoveAllAsync(tabletopController, onComplete);
    }

    public void RemoveAllUnlockedAsync(ITabletopController tabletopController, Action onComplete, MiniatureManagerState state)
    {
        // Unlocked miniatures are collected inside the controller's callback, and both the network
        // and the local removal use that filtered list, so locked miniatures stay.
        tabletopController.GetMiniaturesAsync(
            delegate(List<IMiniature> minis)
            {
                List<IMiniature> minisUnlocked = new List<IMiniature>(minis.Count);
                foreach (IMiniature mini in minis)
                {
                    if (mini.Locked == false)
                    {
                        minisUnlocked.Add(mini);
                    }
                } 
                if (state.MultiplayerInfo.IsInGame)
                {
                    state.MiniatureMultiplayer.RemoveMany(minisUnlocked);
                }

                state.MiniatureReactor.RemoveMany(minisUnlocked, tabletopController, onComplete);
            }
        );
    }

    public void RenameAsync(IMiniature mini, string name, ITabletopController tabletopController, Action onComplete, MiniatureManagerState state)
    {
        if (state.MultiplayerInfo.IsInGame)
        {
            state.MiniatureMultiplayer.Rename(mini, name);
        }

        state.MiniatureReactor.RenameAsync(mini.Guid, name, tabletopController, onComplete);
    }

    public void RepositionLabels(ITabletopController tabletopController, Action onComplete, MiniatureManagerState state)
    {
        state.MiniatureReactor.RepositionLabels(tabletopController, onComplete);
    }
    #endregion
}
