/*
 * Sets a miniature's fog-of-war visibility in one of two ways: it is either worked out with a
 * force flag or set to an explicit value.
 */
using System;

public interface IMiniatureFogOfWar
{
	void SetMapIsCompletelyHidden(bool completelyHidden);
	void SetMiniatureVisibilityAsync(IMiniature mini, bool force, ITabletopController tabletopController, Action onComplete);
	void SetMiniatureVisibilityToAsync(IMiniature mini, bool visible, ITabletopController tabletopController, Action onComplete);
}
