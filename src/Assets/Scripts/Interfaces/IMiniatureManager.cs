/*
 * Adds, locks, renames and removes miniatures on the tabletop controller passed to each call.
 * Every method reports completion through onComplete, including Lock and RepositionLabels, which
 * lack the Async suffix. Lock changes are announced through LockChanged with the miniature's Guid
 * and a bool.
 */
using System;
using UnityEngine;

public interface IMiniatureManager
{
	event Action<Guid, bool> LockChanged;

	void AddAsync(Vector3 position, Quaternion rotation, Guid assetID, int size, string escapedName, bool invisible, bool locked, ITabletopController tabletopController, Action onComplete);
	void Lock(IMiniature mini, bool locked, ITabletopController tabletopController, Action onComplete);
	void RemoveAsync(IMiniature mini, ITabletopController tabletopController, Action onComplete);
	void RemoveAllAsync(ITabletopController tabletopController, Action onComplete);
	void RemoveAllUnlockedAsync(ITabletopController tabletopController, Action onComplete);
	void RenameAsync(IMiniature mini, string name, ITabletopController tabletopController, Action onComplete);
	void RepositionLabels(ITabletopController tabletopController, Action onComplete);
}
