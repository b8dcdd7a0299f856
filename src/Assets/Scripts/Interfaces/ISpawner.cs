/*
 * Spawns, locks and removes miniatures; spawning takes the Photon view ID and asset Guid directly.
 */
using System;
using UnityEngine;

public interface ISpawner
{
	void LockMiniature(IMiniature mini, bool locked);
	void RemoveMiniature(IMiniature mini);
	void SpawnMiniature(Vector3 position, Quaternion rotation, int photonID, Guid assetID, int size, string escapedName, bool invisible, bool locked);
}
