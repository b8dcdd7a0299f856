/*
 * Shared base for rotation gestures. It initialises the view controller and holds the gesture
 * threshold, given as a fraction of screen height. It also holds the flag that latches rotation
 * once the gesture has been identified.
 */
using UnityEngine;
using ZalraDor;

namespace DraleVik
{
    public abstract class ManipulationStateRotatingBase : ManipulationState
    {
        protected const float MovementThresholdForIdentifyingGesture = 0.01f;
        protected bool isRotatingNotElevating = false;

        public ManipulationStateRotatingBase(IGUIUtils guiUtils, IInputWrapper input, ISceneManager sceneManager, IViewTabletopInteraction view, IPlayingMainViewController viewController)
            : base(guiUtils, input, sceneManager, view)
        {
            Init(viewController);
        }
    }
}
