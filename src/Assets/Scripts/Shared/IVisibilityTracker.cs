/*
 * Reports whether something is visible, and registers callbacks for visibility changes through
 * Init.
 */
using System;

public interface IVisibilityTracker
{
	bool IsVisible
	{
		get;
	}

	void Init(Action onBecameInvisible, Action onBecameVisible);
}
