/*
 * Applies miniature changes to a tabletop controller. A miniature is addressed by Guid, by Photon
 * view ID (the int overloads) or by IMiniature reference. Every method takes onComplete, including
 * Lock and RemoveMany, which lack the Async suffix. LockChanged carries a Guid and a bool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IMiniatureReactor
{
	event Action<Guid, bool> LockChanged;

	/// <summary>
	/// Takes a photonID on top of the fields IMiniatureManager.AddAsync receives.
	/// </summary>
	void AddAsync(Vector3 position, Quaternion rotation, int photonID, Guid assetID, int size, string escapedName, bool invisible, bool locked, ITabletopController tabletopController, Action onComplete);
	void Lock(Guid guid, bool locked, ITabletopController tabletopController, Action onComplete);
	void Lock(int viewID, bool locked, ITabletopController tabletopController, Action onComplete);
	void RemoveAllAsync(ITabletopController tabletopController, Action onComplete);
	void RemoveAsync(IMiniature mini, ITabletopController tabletopController, Action onComplete);
	void RemoveAsync(int photonViewID, ITabletopController tabletopController, Action onComplete);
	void RemoveMany(List<IMiniature> mini, ITabletopController tabletopController, Action onComplete);
	void RemoveMany(int[] viewIDs, ITabletopController tabletopController, Action onComplete);
	void RenameAsync(Guid guid, string escapedName, ITabletopController tabletopController, Action onComplete);
	void RenameAsync(int photonViewID, string escapedName, ITabletopController tabletopController, Action onComplete);
	void RepositionLabels(ITabletopController tabletopController, Action onComplete);
}
