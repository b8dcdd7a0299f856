/*
 * Carries out a miniature's label and fog-of-war work as operations on a MiniatureState passed
 * into each call. Showing or hiding adds or removes the miniature's Guid from the label reactor,
 * and going dark sets the flag and refreshes the label. Each move lets the label reactor react
 * first, then asks fog of war to recheck visibility, which in turn runs the caller's completion.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZalraDor;

/// <summary>
/// Internal business logic of MiniatureBehaviour
/// </summary>
public class MiniatureInternal
{
    #region Constructors

    public MiniatureInternal(MiniatureState state)
    {
    }

    #endregion

    #region Methods

    public void DisableRenderingAndRaycastHits(ITabletopController tc, MiniatureState state)
    {
        state.LabelReactor.Remove(state.Guid, tc);
    }

    /// <summary>
    /// Clears the dark flag before adding the label, so GetLabelColour returns the stored colour
    /// again.
    /// </summary>
    public void DisplayNormally(bool topDown, ITabletopController tc, MiniatureState state)
    {
        state.IsDark = false;
        state.TopDown = topDown;

        state.LabelReactor.Add(state.Guid, tc);
    }

    /// <summary>
    /// Example: a white label while dark lerps halfway to black, giving 0.5 on each colour channel
    /// with alpha still 1. Otherwise the stored colour is returned unchanged.
    /// </summary>
    public Color32 GetLabelColour(MiniatureState state)
    {
        // lerp dims the colour while the miniature is dark
        if (state.IsDark == true)
        {
            return Color.Lerp(state.LabelColour, Color.black, 0.5f);
        }
        else
        {
            return state.LabelColour;
        }
    }

    public void OnBecameInvisible(ITabletopController tc, MiniatureState state)
    {
        state.LabelReactor.Remove(state.Guid, tc);
    }

    public void OnBecameVisible(ITabletopController tc, MiniatureState state)
    {
        state.LabelReactor.Add(state.Guid, tc);
    }

    public void RenderTopDown(bool isTopDown, MiniatureState state)
    {
        state.TopDown = isTopDown;
    }

    /// <summary>
    /// The fog-of-war check starts only inside the label reactor's completion and is never forced.
    /// The position and rotation arguments are not read here.
    /// </summary>
    public void SetCurrentPositionAndRotationAsync(IMiniature mini, Vector3 position, Quaternion rotation, ITabletopController tabletopController, Action onComplete, MiniatureState state)
    {
        state.LabelReactor.MovedAsync(tabletopController,
            delegate()
            {
                state.MiniatureFogOfWar.SetMiniatureVisibilityAsync(mini, false, tabletopController, onComplete);
            }
        );
    }

    public void SetDark(bool isTopDown, MiniatureState state)
    {
        state.IsDark = true;
        state.TopDown = isTopDown;
        state.LabelReactor.Refresh(state.Guid);
    }

    public void SetPositionAndRotationAsync(IMiniature mini, Vector3 position, Quaternion rotation, ITabletopController tabletopController, Action onComplete, MiniatureState state)
    {
        state.LabelReactor.MovedAsync(tabletopController,
            delegate()
            {
                state.MiniatureFogOfWar.SetMiniatureVisibilityAsync(mini, false, tabletopController, onComplete);
            }
        );
    }

    public void SetPositionAsync(IMiniature mini, Vector3 position, ITabletopController tabletopController, Action onComplete, MiniatureState state)
    {
        SafeDebug.Log("MiniatureInternal.SetPositionAsync()");

        state.LabelReactor.MovedAsync(tabletopController,
            delegate()
            {
                state.MiniatureFogOfWar.SetMiniatureVisibilityAsync(mini, false, tabletopController, onComplete);
            }
        );
    }

    #endregion
}
