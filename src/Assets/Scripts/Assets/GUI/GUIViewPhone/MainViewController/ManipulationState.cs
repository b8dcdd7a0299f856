/*
 * Base state of a state machine that turns touch and mouse input on the tabletop into map and
 * miniature manipulation. The owner calls Update each frame with the screen areas to ignore.
 * HandlePoints gathers the current points, drops those inside those areas, and dispatches on their
 * count to a handler that returns the state for the next frame. Moving to another state disposes
 * the current one, and the view controller is handed on through Init or a constructor argument.
 * Subclasses override the handlers, and their fallback paths return a fresh base state.
 */
using UnityEngine;
using ZalraDor;
using TorvaTia;
using System.Collections.Generic;
using System;

namespace DraleVik
{
    public partial class ManipulationState : IDisposable, TorvaTia.IManipulation
    {
        private const int LeftMouseButton = 0;
        private const int RightMouseButton = 1;
        private bool disposed;
        /// <summary>
        /// A horizontal plane through the world origin with an upward normal.
        /// </summary>
        private Plane groundPlane;

        /// <summary>
        /// Holds this frame's points keyed by touch fingerId, or by key 0 for either mouse button.
        /// It is rebuilt on every HandlePoints call.
        /// </summary>
        protected Dictionary<int, Vector2> screenPoints;
        protected IGUIUtils guiUtils;
        protected IInputWrapper input;
        protected ISceneManager sceneManager;
        protected IViewTabletopInteraction view;
        protected IPlayingMainViewController viewController;

        public ManipulationState(IGUIUtils guiUtils, IInputWrapper inputWrapper, ISceneManager sceneManager, IViewTabletopInteraction view)
        {
            this.groundPlane = new Plane(Vector3.up, Vector3.zero);
            this.guiUtils = guiUtils;
            this.input = inputWrapper;
            this.screenPoints = new Dictionary<int, Vector2>();
            this.sceneManager = sceneManager;
            this.view = view;
        }

        /// <summary>
        /// Builds a base state from the services carried by a ManipulationStateValues; the view
        /// controller still has to be set through Init.
        /// </summary>
        public ManipulationState(ManipulationStateValues oldState)
            : this(oldState.GUIUtils, oldState.Input, oldState.Scene, oldState.View)
        {
        }

        /// <summary>
        /// Must run before input leads to a transition, because every new state receives this
        /// controller.
        /// </summary>
        public void Init(IPlayingMainViewController viewController)
        {
            this.viewController = viewController;
        }

        protected virtual void CleanUp()
        {
            this.UnsubscribeFromAllEvents();
        }

        public virtual void LateUpdate()
        {
            this.sceneManager.LateUpdate();
        }

        /// <summary>
        /// Always returns a new base state with the same services and controller, then disposes
        /// this one. The caller must replace its reference with the result.
        /// </summary>
        public virtual IManipulation Reset()
        {
            ManipulationState alt = new ManipulationState(this.guiUtils, this.input, this.sceneManager, this.view);
            alt.Init(this.viewController);
            Dispose();
            return alt;
        }

        /// <summary>
        /// The returned state may be a different object, and this instance may already be disposed,
        /// so callers must keep the result.
        /// </summary>
        public IManipulation Update(List<Rect> noManipulationAreas)
        {
            return this.HandlePoints(noManipulationAreas);
        }

        public virtual bool PressIsOnMini()
        {
            return false;
        }

        public virtual IMiniature SelectedMini()
        {
            return null;
        }

        protected virtual ManipulationState HandlePoints(List<Rect> noManipulationAreas)
        {
            screenPoints.Clear();
            
            // Touches take priority over the mouse. With no touches, only one mouse button is
            // read, the left one before the right.
            if (input.TouchCount > 0)
            {
                foreach(Touch touch in input.Touches)
                {
                    screenPoints.Add(touch.fingerId, touch.position);
                }
            }
            else if (input.GetMouseButton(LeftMouseButton))
            {
                screenPoints.Add(LeftMouseButton, new Vector2(input.MousePosition.x, input.MousePosition.y));
            }
            else if (input.GetMouseButton(RightMouseButton))
            {
                screenPoints.Add(LeftMouseButton, new Vector2(input.MousePosition.x, input.MousePosition.y));
            }

            // Remove touches in view areas.
            List<int> expunge = new List<int>();
            // Keys are collected first and removed afterwards, because a Dictionary cannot be
            // modified while its keys are being enumerated. The break stops at the first rect that
            // contains the point.
            foreach (int key in screenPoints.Keys)
            {
                foreach(Rect viewRect in noManipulationAreas)
                {
                    if (viewRect.Contains(screenPoints[key]))
                    {
                        expunge.Add(key);
                        break;
                    }
                }
            }
            foreach (int key in expunge)
            {
                screenPoints.Remove(key);
            }
            // End Remove touches in view areas.

            switch (screenPoints.Count)
            {
                // With a single point, the right mouse button, read directly from
                // UnityEngine.Input, chooses rotation over the normal one-point handling.
                case 1:
                    {
                        if (UnityEngine.Input.GetMouseButton(RightMouseButton))
                        {
                            return HandleOnePointWithRightMouseButton();
                        }
                        return HandleOnePoint();
                    }
				case 2:
					{
						return this.HandleTwoPoints();
					}

				// This case covers zero points and also three or more, so extra touches behave
				// like none. The mouse wheel is read only on this path.
				default:
                    {
                        this.HandleMouseZoom();
                        return this.HandleZeroPoints();
                    }
            }
        }

        protected virtual ManipulationState HandleZeroPoints()
        {
            // A subclass ends its gesture here by returning a fresh base state, while a base state
            // keeps itself.
            if (this.GetType() != typeof(ManipulationState))
            {
                ManipulationState alt = new ManipulationState(this.guiUtils, this.input, this.sceneManager, this.view);
                alt.Init(this.viewController);
                Dispose();
                return alt;
            }
            return this;
        }

        protected virtual ManipulationState HandleOnePoint()
        {
            Vector2[] values = new Vector2[1];
            screenPoints.Values.CopyTo(values, 0);

            Vector2 touch1 = values[0];
            Ray ray = Camera.main.ScreenPointToRay(touch1);
            
            if (this.sceneManager.FogOfWarMode == FogOfWarManager.eMode.None)
            {
                RaycastHit hit;
                // Only colliders on layer 8 are hit, through the mask 1 << 8. A hit starts
                // dragging the MiniatureBehaviour found under the hit object's root.
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, (1 << 8)))
                {
                    GameObject obj = hit.transform.root.gameObject;
                    int layer = obj.layer;

                    MiniatureBehaviour script = obj.GetComponentInChildren<MiniatureBehaviour>();
                    this.Dispose();
                    ManipulationStateValues values2 = new ManipulationStateValues(this.guiUtils, this.input, this.sceneManager, this.view);
                    // The world hit point and the screen point are passed on so the new state can
                    // track the drag from where it began.
                    return new ManipulationStateMovingMini(this.viewController, script, hit.point, values2, touch1);
                }
                else
                {
                    Vector2 groundPoint;
                    // A point that maps onto the ground starts moving the map from that ground
                    // coordinate. A point that does not makes a subclass fall back to the base
                    // state, while a base state stays as it is.
                    if (this.GroundCoordFromScreenPoint(touch1, out groundPoint))
                    {
                        this.Dispose();
                        return new ManipulationStateMovingMap(this.guiUtils, this.input, this.sceneManager, this.view, this.viewController, groundPoint);
                    }
                    else if (this.GetType() != typeof(ManipulationState))
                    {
                        ManipulationState alt = new ManipulationState(this.guiUtils, this.input, this.sceneManager, this.view);
                        alt.Init(this.viewController);
                        Dispose();
                        return alt;
                    }
                }
            }
            else
            {
                // In either fog mode, a held press on the ground edits the fog grid at (x, 0, y)
                // on every frame, and the state does not change.
                Vector2 groundCoord;
                if (GroundCoordFromScreenPoint(touch1, out groundCoord))
                {
                    Vector3 onePoint = new Vector3(groundCoord.x, 0f, groundCoord.y);
                    if (this.sceneManager.FogOfWarMode == FogOfWarManager.eMode.Reveal)
                    {
                        this.sceneManager.FogOfWarRevealGrid(onePoint);
                    }
                    else
                    {
                        this.sceneManager.FogOfWarHideGrid(onePoint);
                    }
                }
            }

            return this;
        }

        protected virtual ManipulationState HandleOnePointWithRightMouseButton()
        {
            Vector2[] values = new Vector2[1];
            screenPoints.Values.CopyTo(values, 0);

            Vector2 touch1 = values[0];

            // A right-button press always switches to mouse rotation, starting from the pressed
            // screen point.
            this.Dispose();
            return new ManipulationStateMouseRotating(this.guiUtils, this.input, this.sceneManager, this.view, this.viewController, touch1);
        }

        protected virtual ManipulationState HandleTwoPoints()
        {
            // Both points are copied out in dictionary key order. Both must map onto the ground
            // for the rotate-and-zoom state to start.
            Dictionary<int, Vector2>.KeyCollection keys = screenPoints.Keys;
            int[] fingerIDs = new int[2];
			keys.CopyTo(fingerIDs, 0);

            Vector2 fp1 = screenPoints[fingerIDs[0]];
            Vector2 fp2 = screenPoints[fingerIDs[1]];
            Vector2 gl1, gl2; // ground location.  

			// Take only two touches for map manipulation.
            if (GroundCoordFromScreenPoint(fp1, out gl1) && GroundCoordFromScreenPoint(fp2, out gl2))
            {
                Dispose();
				return new ManipulationStateRotatingZoomingMap(guiUtils, this.input, this.sceneManager, view, this.viewController, fingerIDs[0], fingerIDs[1], fp1, fp2, gl1, gl2);
			}
			else if (this.GetType() != typeof(ManipulationState))
			{
				ManipulationState alt = new ManipulationState(this.guiUtils, this.input, this.sceneManager, this.view);
				alt.Init(this.viewController);
				Dispose();
				return alt;
			}
			return this;
		}

        private void HandleMouseZoom()
        {
            float mouseWheelAmount = Input.GetAxis("Mouse ScrollWheel");
            if(!Mathf.Approximately(mouseWheelAmount, 0.0f))
            {
                // Limits each step to 0.1 in either direction: a wheel value of 0.35 zooms by 0.1,
                // and -0.05 zooms by -0.05.
                mouseWheelAmount = Mathf.Sign(mouseWheelAmount) * Mathf.Min(Mathf.Abs(mouseWheelAmount), 0.1f);
                this.sceneManager.ZoomCameraOut(mouseWheelAmount);
            }
        }

        /// <summary>
        /// Hook for subclasses to detach their event handlers; it is reached through CleanUp when
        /// the state is disposed.
        /// </summary>
        protected virtual void UnsubscribeFromAllEvents()
        {
        }


        #region IDisposable Implementation

        // Dispose() need not be declared virtual but all subclasses need
        // to override Dispose(bool disposing).
        public void Dispose()
        {
            Dispose(true);
        }

        // Override this method rather than Dispose().
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag turns repeated Dispose calls into no-ops, so CleanUp runs at most
            // once.
            if (!this.disposed)
            {
                if (disposing)
                {
                    CleanUp();
                }
                this.disposed = true;
            }
        }

        #endregion IDisposable Implementation
    }
}
