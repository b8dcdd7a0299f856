/*
 * Meets the miniature fog-of-war contract with methods that have empty bodies; neither async
 * method invokes onComplete, so a caller waiting on it is not resumed.
 */
using System;

namespace Bugs
{
    public class MiniatureFogOfWar : IMiniatureFogOfWar
    {
        public void SetMapIsCompletelyHidden(bool completelyHidden)
        {
        }

        public void SetMiniatureVisibilityAsync(IMiniature mini, bool force, ITabletopController tabletopController, Action onComplete)
        {
        }

        public void SetMiniatureVisibilityToAsync(IMiniature mini, bool visible, ITabletopController tabletopController, Action onComplete)
        {
        }
    }
}
