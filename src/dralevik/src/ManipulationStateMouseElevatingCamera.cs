/*
 * Mouse version of camera elevation. While one pointer is held with the right button, its y is
 * passed to Elevate on each update. The y values given at construction act as the baseline and the
 * first step.
 */
using UnityEngine;
using ZalraDor;

public class ManipulationStateMouseElevatingCamera : DraleVik.ManipulationStateElevatingBase
{
    public ManipulationStateMouseElevatingCamera(IGUIUtils guiUtils, IInputWrapper input, ISceneManager sceneManager, IViewTabletopInteraction view, IPlayingMainViewController viewController, float initialScreenY, float currentScreenY)
        : base(guiUtils, input, sceneManager, view, viewController, initialScreenY, currentScreenY)
    {
    }

    protected override DraleVik.ManipulationState HandleOnePointWithRightMouseButton()
    {
        var points = new Vector2[Max_One];
        this.screenPoints.Values.CopyTo(points, 0);
        var currentScreenPoint = points[0];
        Elevate(currentScreenPoint.y);
        return this;
    }
}
