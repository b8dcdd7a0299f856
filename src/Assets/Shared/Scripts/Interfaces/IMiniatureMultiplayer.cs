/*
 * Multiplayer side of miniature changes. Add takes exactly the parameters ISpawner.SpawnMiniature
 * takes. Removal comes in single, bulk-list and remove-all forms.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IMiniatureMultiplayer
{
	void Add(Vector3 position, Quaternion rotation, int photonID, Guid assetID, int size, string escapedName, bool invisible, bool locked);
	void Lock(IMiniature mini, bool locked);
	void Remove(IMiniature mini);
	void RemoveAll();
	void RemoveMany(List<IMiniature> minis);
	void Rename(IMiniature mini, string escapedName);
}
