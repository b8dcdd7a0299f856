/*
 * Right-button mouse drag that first decides between rotating and elevating. Until the pointer has
 * moved past a threshold, it keeps checking: mostly vertical movement switches to the mouse
 * elevating state, and anything else latches rotation. Each update, including those before the
 * decision, turns horizontal movement since the previous point into a rotation of the camera
 * around its target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

namespace DraleVik
{
    public class ManipulationStateMouseRotating : ManipulationStateRotatingBase
    {
        private Vector2 initialScreenPoint;
        private Vector2 previousScreenPoint;

        public ManipulationStateMouseRotating(IGUIUtils guiUtils, IInputWrapper input, ISceneManager sceneManager, IViewTabletopInteraction view, IPlayingMainViewController viewController, Vector2 screenPoint)
            : base(guiUtils, input, sceneManager, view, viewController)
        {
            initialScreenPoint = screenPoint;
            previousScreenPoint = screenPoint;
        }

        protected override ManipulationState HandleOnePointWithRightMouseButton()
        {
            var points = new Vector2[Max_One];
            this.screenPoints.Values.CopyTo(points, 0);
            var currentScreenPoint = points[0];
            
            if (!isRotatingNotElevating)
            {
                var screenPointMovement = currentScreenPoint - initialScreenPoint;
                // The threshold is 1% of screen height rounded up, compared with the total
                // distance from the start point; e.g. a height of 1080 needs more than 11 pixels.
                if (screenPointMovement.magnitude > Mathf.Ceil(Screen.height*MovementThresholdForIdentifyingGesture))
                {
                    SafeDebug.Log("Total movement: " + screenPointMovement);
                    if (Mathf.Abs(screenPointMovement.y) > Mathf.Abs(screenPointMovement.x))
                    {
                        Dispose();
                        return new ManipulationStateMouseElevatingCamera(guiUtils, input, sceneManager, view, viewController, initialScreenPoint.y, currentScreenPoint.y);
                    }

                    // Once set, the gesture check is skipped, so later vertical drags keep
                    // rotating instead of switching to elevation.
                    isRotatingNotElevating = true;
                }
            }

            var currentScreenX = currentScreenPoint.x;
            var previousScreenX = previousScreenPoint.x;
            var screenXDiff = currentScreenX - previousScreenX;
            var rotationalSpeed = screenXDiff/Screen.width*360f;
            // A drag across the full screen width is 360 degrees, and the direction is inverted
            // while the pointer is above the middle of the screen.
            if(currentScreenPoint.y>Screen.height*0.5f)
                rotationalSpeed = -rotationalSpeed;
            sceneManager.RotateCameraAroundTarget(rotationalSpeed);
            previousScreenPoint = currentScreenPoint;
            return this;
        }
    }
}
