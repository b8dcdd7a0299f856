/*
 * Sends miniature changes to other players. Adds and single removals go through the spawner, while
 * locking, renaming and removing all or many miniatures go through the multiplayer behaviour.
 * Batch removal is split into groups of at most ten Photon view IDs.
 */
using System;
using System.Collections.Generic;
using UnityEngine; // for Vector3 and Quaternion
using System.Linq;
using ZalraDor;

public class MiniatureMultiplayer : IMiniatureMultiplayer
{
#region Variables

    /// <summary>
    /// Number of minis to actually remove by view ID at once
    /// </summary>

    private const int MaxMinisAtOnce = 10;

    private IMiniatureMultiplayerBehaviour miniatureMultiplayerBehaviour;
    private ISpawner spawner;
    private IAsyncQueue<ITabletopController> tabletopControllerQueue;
    #endregion

#region Constructors

    public MiniatureMultiplayer(IMiniatureMultiplayerBehaviour miniatureMultiplayerBehaviour, ISpawner spawner, IAsyncQueue<ITabletopController> tabletopControllerQueue)
    {
        this.miniatureMultiplayerBehaviour = miniatureMultiplayerBehaviour;
        this.spawner = spawner;
        this.tabletopControllerQueue = tabletopControllerQueue;
    }

#endregion

#region Methods

    public void Add(Vector3 position, Quaternion rotation, int photonID, Guid assetID, int size, string escapedName, bool invisible, bool locked)
    {
        spawner.SpawnMiniature(position, rotation, photonID, assetID, size, escapedName, invisible, locked);
    }

    public void Lock(IMiniature mini, bool locked)
    {
        miniatureMultiplayerBehaviour.Lock(mini, locked);
    }

    public void Remove(IMiniature mini)
    {
        spawner.RemoveMiniature(mini);
    }

    public void RemoveAll()
    {
        miniatureMultiplayerBehaviour.RemoveAll();
    }

    public void RemoveMany(List<IMiniature> minis)
    {
        // The batch count is a ceiling division. For example, 23 minis give 23 / 10 = 2, and since
        // 23 exceeds 20 it rises to 3. An empty list gives no batches and no calls.
        int amount = minis.Count;
        int miniIterations = amount / MaxMinisAtOnce;
        if(amount > miniIterations * MaxMinisAtOnce)
        {
            miniIterations++;
        }

        List<int[]> miniIDs = new List<int[]>();
        int miniRangeAmount = 0;
        for (int i = 0; i < miniIterations; i++)
        {
            // Every batch holds ten IDs except possibly the last, here 23 - 20 = 3, and IDs are
            // taken in list order.
            miniRangeAmount = Math.Min(MaxMinisAtOnce, amount - (i * MaxMinisAtOnce));
            int[] iDs = new int[miniRangeAmount];
            for (int j = 0; j < miniRangeAmount; j++)
            {
                iDs[j] = minis[(i * MaxMinisAtOnce) + j].PhotonViewID;
            }
            miniIDs.Add(iDs);
        }

        // All batches are built before any of them is sent.
        foreach (int[] miniIDsOfAmount in miniIDs)
        {
            miniatureMultiplayerBehaviour.RemoveMany(miniIDsOfAmount);
        }
    }

    public void Rename(IMiniature mini, string escapedName)
    {
        miniatureMultiplayerBehaviour.Rename(mini, escapedName);
    }
#endregion
}
