/*
 * Dragging a miniature across the table. A horizontal plane through the first hit point is raycast
 * from each new touch position. The mini is placed at the hit plus the original offset between
 * that hit point and the mini, with its height forced to zero. New positions are queued and sent
 * to the scene manager in LateUpdate. On release, a quick press that barely moved opens the mini
 * edit state; missing the plane ends the drag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

namespace DraleVik
{
    public class ManipulationStateMovingMini : ManipulationState
    {
        private Plane intersectionPlane;
        private Vector3 intersectionPointOffset;
        private IMiniature mini;
        private Vector3 newMiniLocation;
        private bool newMiniLocationIsAvailable;
        private ManipulationStateValuesMovingMini state;

        public ManipulationStateMovingMini(IPlayingMainViewController viewController, MiniatureBehaviour mini, Vector3 intersectionPoint, ManipulationStateValues oldState, Vector2 screenPoint)
            : base(oldState.GUIUtils, oldState.Input, oldState.Scene, oldState.View)
        {
            SafeDebug.Log("ManipulationStateMovingMini()");
            Init(viewController);
            intersectionPlane = new Plane(Vector3.up, intersectionPoint);
            // Keeping this offset holds the grabbed spot under the finger instead of snapping the
            // mini's origin to it.
            intersectionPointOffset = (mini.GameObject.transform.position - intersectionPoint);
            this.mini = mini;
            state = new ManipulationStateValuesMovingMini(oldState, screenPoint);
        }

        public override void LateUpdate()
        {
            base.LateUpdate();
            if (newMiniLocationIsAvailable)
            {
                sceneManager.MoveMiniTo(mini, newMiniLocation);
                newMiniLocationIsAvailable = false;
            }
        }

        public override bool PressIsOnMini()
        {
            return true;
        }

        public override IMiniature SelectedMini()
        {
            return mini;
        }

        protected override ManipulationState HandleZeroPoints()
        {
            sceneManager.EndMove(mini);
            
            var now = DateTime.Now;
            // This counts as a short press when release comes within 300 ms of creation and the
            // movement is under half a touch size; e.g. a touch size of 80 pixels allows less than
            // 40.
            if (now < state.ShortPressThreshold)
            {
                var distance = Vector2.Distance(state.PressDownPoint, state.LastScreenPoint);
                var maxMoveDistanceForShortPress = state.GUIUtils.CurrentTouchSizeInPixels * 0.5f;

                if (distance < maxMoveDistanceForShortPress)
                {
                    if(mini != null)
                    {
                        Dispose();
                        return new ManipulationStateMiniEdit(state, mini, state.LastScreenPoint);
                    }
                }
            }
            // Slow presses, presses that moved too far and a null mini all fall through to the
            // base handling, after EndMove has already been called.
            return base.HandleZeroPoints();
        }

        protected override ManipulationState HandleOnePoint()
        {
            var points = new Vector2[Max_One];
            this.screenPoints.Values.CopyTo(points, 0);
            var screenPoint = points[0];
            state.LastScreenPoint = screenPoint;

            float distance;
            var ray = Camera.main.ScreenPointToRay(screenPoint);
            if (intersectionPlane.Raycast(ray, out distance))
            {
                var miniIntersectionPointAtGround = ray.GetPoint(distance);
                newMiniLocation = miniIntersectionPointAtGround + intersectionPointOffset;
                // Sets the mini to ground level, discarding any height from the intersection plane
                // and the offset.
                newMiniLocation.y = 0;
                newMiniLocationIsAvailable = true;
                return this;
            }
            //if raycast is not intersecting the plane, finish dragging.
            ManipulationState viewState = new ManipulationState(state.GUIUtils, state.Input, state.Scene, state.View);
            viewState.Init(viewController);
            Dispose();
            return viewState;
        }

        protected override ManipulationState HandleTwoPoints()
        {
            // EndMove is called before deferring to the base handling, just as on release in
            // HandleZeroPoints.
            sceneManager.EndMove(mini);
            return base.HandleTwoPoints();
        }
    }
}
