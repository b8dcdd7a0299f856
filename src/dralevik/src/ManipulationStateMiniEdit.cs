/*
 * Edit mode for one miniature. On entry it swaps the default toolbars for the edit toolbar at the
 * press point. It goes back to a plain ManipulationState built from the shared values on a
 * right-button press, on two points, or when a press is followed by release. CleanUp restores the
 * default toolbars.
 */
using UnityEngine;
using ZalraDor;

public class ManipulationStateMiniEdit : DraleVik.ManipulationState
{
    private ManipulationStateValuesMiniEdit state;

    public ManipulationStateMiniEdit(ManipulationStateValues oldState, IMiniature mini, Vector2 pressPoint)
        : base(oldState.GUIUtils, oldState.Input, oldState.Scene, oldState.View)
    {
        state = new ManipulationStateValuesMiniEdit(oldState, mini);
        state.View.HideAllToolbars();
        state.View.ShowMiniEditToolbar(pressPoint, mini);
    }

    protected override void CleanUp()
    {
        state.View.HideMiniEditToolbar();
        state.View.ShowDefaultToolbars();
        base.CleanUp();
    }

    protected override DraleVik.ManipulationState HandleZeroPoints()
    {
        // A single press only sets the flag, so dismissal waits for the release that follows it;
        // before any press, having zero points keeps the edit toolbar open.
        if (state.HasBeenPressedOutside)
        {
            SafeDebug.Log("Has been pressed outside, now no press, dismissing.");
            Dispose(); 
            return new DraleVik.ManipulationState(state);
        }
        else
        {
            return this;
        }
    }

    protected override DraleVik.ManipulationState HandleOnePoint()
    {
        state.HasBeenPressedOutside = true;
        SafeDebug.Log("ManipulationStateMiniEdit.HandleOnePoint() has been pressed outside.");
        return this;
    }

    protected override DraleVik.ManipulationState HandleOnePointWithRightMouseButton()
    {
        Dispose();
        return new DraleVik.ManipulationState(state);
    }

    protected override DraleVik.ManipulationState HandleTwoPoints()
    {
        Dispose();
        return new DraleVik.ManipulationState(state);
    }

    public override IMiniature SelectedMini()
    {
        return state.Mini;
    }
}
