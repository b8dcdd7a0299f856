/*
 * Exposes miniature operations by forwarding each call, with a shared MiniatureManagerState, to a
 * MiniatureManagerInternal built from that same state. The constructor wires two event sources:
 * lock changes from the miniature reactor are re-raised as this object's LockChanged, and the
 * multiplayer info's CreatedGame triggers the internal OnCreatedGame. Each public method passes
 * its caller's ITabletopController and completion callback through unchanged.
 */
using UnityEngine;
using ZalraDor;
using System;

public class MiniatureManager : IMiniatureManager
{
    #region Variables.
    private MiniatureManagerInternal miniatureManagerI;
    private MiniatureManagerState state;
    #endregion // Variables.

    #region Constructor.
    public MiniatureManager(IMiniatureMultiplayer miniatureMultiplayer, IMiniatureReactor miniatureReactor, IMultiplayerInfo multiplayerInfo, IPhotonNetworkWrapper photonNetwork, ZalraDor.IAsyncQueue<ITabletopController> tabletopControllerQueue)
    {
        // The state must exist before the internal manager, which receives it here and again on
        // every forwarded call.
        state = new MiniatureManagerState(miniatureMultiplayer, miniatureReactor, multiplayerInfo, photonNetwork, tabletopControllerQueue);
        miniatureManagerI = new MiniatureManagerInternal(state);

        // Subscribing in the constructor means notifications start as soon as the manager exists;
        // the CreatedGame handler is a lambda so it can pass state along.
        state.MiniatureReactor.LockChanged += OnLockChanged;
        state.MultiplayerInfo.CreatedGame += () => miniatureManagerI.OnCreatedGame(state);
    }
    #endregion // Constructor.

    #region Events.
    /// <summary>
    /// Carries the miniature's Guid and its new locked flag, as received from the reactor.
    /// </summary>
    public event System.Action<System.Guid, bool> LockChanged;
    #endregion // Events.

    #region Methods.
    public void AddAsync(Vector3 position, Quaternion rotation, System.Guid assetID, int size, string escapedName, bool invisible, bool locked, ITabletopController tabletopController, System.Action onComplete)
    {
        miniatureManagerI.AddAsync(position, rotation, assetID, size, escapedName, invisible, locked, tabletopController, onComplete, state);
    }

    public void Lock(IMiniature mini, bool locked, ITabletopController tabletopController, System.Action onComplete)
    {
        miniatureManagerI.Lock(mini, locked, tabletopController, onComplete, state);
    }

    /// <summary>
    /// Relays the reactor's notification unchanged; with no subscribers it is dropped.
    /// </summary>
    private void OnLockChanged(System.Guid id, bool locked)
    {
        if (LockChanged != null)
        {
            LockChanged(id, locked);
        }
    }

    public void RemoveAsync(IMiniature mini, ITabletopController tabletopController, System.Action onComplete)
    {
        miniatureManagerI.RemoveAsync(mini, tabletopController, onComplete, state);
    }

    public void RemoveAllAsync(ITabletopController tabletopController, System.Action onComplete)
    {
        miniatureManagerI.RemoveAllAsync(tabletopController, onComplete, state);
    }

    public void RemoveAllUnlockedAsync(ITabletopController tabletopController, System.Action onComplete)
    {
        miniatureManagerI.RemoveAllUnlockedAsync(tabletopController, onComplete, state);
    }

    public void RenameAsync(IMiniature mini, string name, ITabletopController tabletopController, System.Action onComplete)
    {
        miniatureManagerI.RenameAsync(mini, name, tabletopController, onComplete, state);
    }

    public void RepositionLabels(ITabletopController tabletopController, System.Action onComplete)
    {
        miniatureManagerI.RepositionLabels(tabletopController, onComplete, state);
    }
    #endregion // Methods.
}
