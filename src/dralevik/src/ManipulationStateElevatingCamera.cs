/*
 * Two-finger camera elevation. The constructor reduces each pair of touch points to the average of
 * their y values and hands both averages to the base class. Every two-point update repeats that
 * averaging, calls Elevate and keeps this state active.
 */
using UnityEngine;
using ZalraDor;

namespace DraleVik
{
    public class ManipulationStateElevatingCamera : ManipulationStateElevatingBase
    {
        public ManipulationStateElevatingCamera(IGUIUtils guiUtils, IInputWrapper input, ISceneManager sceneManager, IViewTabletopInteraction view, IPlayingMainViewController viewController, Vector2 initialScreenPoint0, Vector2 initialScreenPoint1, Vector2 currentScreenPoint0, Vector2 currentScreenPoint1)
            : base(guiUtils, input, sceneManager, view, viewController, (initialScreenPoint0.y + initialScreenPoint1.y) * 0.5f, (currentScreenPoint0.y + currentScreenPoint1.y) * 0.5f)
        {
            SafeDebug.Log("ManipulationStateElevatingCamera()");
        }

        protected override ManipulationState HandleTwoPoints()
        {
            var screenPoints = new Vector2[Max_Two];
            // The order in which the dictionary yields the two points does not matter here, since
            // only their average y is used.
            this.screenPoints.Values.CopyTo(screenPoints, 0);
            var currentScreenY = (screenPoints[0].y + screenPoints[1].y)/2f;
            Elevate(currentScreenY);
            return this;
        }
    }
}
