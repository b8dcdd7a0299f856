/*
 * One-finger panning. The ground point under the first touch is held fixed, and each update
 * computes the camera translation that brings the current ground point back onto it. That
 * translation is stored and sent to the scene manager in LateUpdate, once per pending value. If
 * the touch no longer maps to the ground, control returns to a plain ManipulationState.
 */
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

namespace DraleVik
{
    public class ManipulationStateMovingMap : ManipulationState
    {
        private Vector2 initialGroundPoint;
        private Vector2 cameraTranslation;
        private bool newCameraTranslationIsAvailable;

        public ManipulationStateMovingMap(IGUIUtils guiUtils, IInputWrapper input, ISceneManager sceneManager, IViewTabletopInteraction view, IPlayingMainViewController viewController, Vector2 initialGroundPoint)
            : base(guiUtils, input, sceneManager, view)
        {
            Init(viewController);
            this.initialGroundPoint = initialGroundPoint;
        }

        public override void LateUpdate()
        {
            base.LateUpdate();
            if (newCameraTranslationIsAvailable)
            {
                sceneManager.TranslateCameraHorizontallyBy(cameraTranslation);
                newCameraTranslationIsAvailable = false;
            }
        }

        protected override ManipulationState HandleOnePoint()
        {
            Vector2 groundPoint;
            var points = new Vector2[Max_One];
            this.screenPoints.Values.CopyTo(points, 0);
            if (GroundCoordFromScreenPoint(points[0], out groundPoint))
            {
                // Moving the camera by initial minus current ground point puts the grabbed spot
                // back under the finger; e.g. if it started at (2,3) and the finger now hits
                // (5,3), the camera moves by (-3,0).
                cameraTranslation = initialGroundPoint - groundPoint;
                newCameraTranslationIsAvailable = true;
                return this;
            }
            ManipulationState newState = new ManipulationState(guiUtils, input, sceneManager, view);
            newState.Init(viewController);
            Dispose();
            return newState;
        }
    }
}
