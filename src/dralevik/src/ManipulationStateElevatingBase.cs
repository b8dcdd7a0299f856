/*
 * Turns vertical pointer movement into camera elevation. The constructor records a starting screen
 * y and applies the first step at once. Each later Elevate call converts the y change since the
 * previous call into an angle, then stores the new y as the next baseline.
 */
using UnityEngine;
using ZalraDor;

namespace DraleVik
{
    public abstract class ManipulationStateElevatingBase : ManipulationState
    {
        protected float previousScreenY;

        public ManipulationStateElevatingBase(IGUIUtils guiUtils, IInputWrapper input, ISceneManager sceneManager, IViewTabletopInteraction view, IPlayingMainViewController viewController, float initialScreenY, float currentScreenY)
            : base(guiUtils, input, sceneManager, view)
        {
            Init(viewController);
            previousScreenY = initialScreenY;
            Elevate(currentScreenY);
        }

        protected void Elevate(float currentScreenY)
        {
            var screenYDiff = currentScreenY - previousScreenY;
            // A drag over the full screen height gives 180 degrees, and upward movement (larger y)
            // gives a negative increment; e.g. with Screen.height 1000, y going from 400 to 500
            // gives -18.
            var elevationAngleIncrement = -screenYDiff / Screen.height * 180f;
            sceneManager.ElevateCameraBy(elevationAngleIncrement);
            previousScreenY = currentScreenY;
        }
    }
}
