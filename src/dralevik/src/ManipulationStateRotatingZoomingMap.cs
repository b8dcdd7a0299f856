/*
 * Two-finger pinch and twist on the map. The constructor stores both finger ids, their starting
 * screen and ground points, and the angle of the ground segment between them. Each two-point
 * update first checks whether both fingers move mostly up, or both mostly down, and switches to
 * camera elevation if so, until enough movement latches rotation. It then places the camera where
 * rays cast back from the original ground points, along the current view directions, nearly meet.
 * It turns the camera by the change in segment angle and hands the transform to the scene manager
 * in LateUpdate.
 */
using System;
using UnityEngine;
using ZalraDor;

namespace DraleVik
{
    public class ManipulationStateRotatingZoomingMap : ManipulationStateRotatingBase
    {
        private int initialFingerId0;
        private int initialFingerId1;
        private Vector2 initialScreenPoint0;
        private Vector2 initialScreenPoint1;
        private Vector2 initialGroundPoint0;
        private Vector2 initialGroundPoint1;
        private float initialSegmentAngle;
        private bool newCameraTransformIsAvailable;
        private Transform newCameraTransform;


        public ManipulationStateRotatingZoomingMap(IGUIUtils guiUtils, IInputWrapper input, ISceneManager sceneManager, IViewTabletopInteraction view, IPlayingMainViewController viewController, int fingerId0, int fingerId1, Vector2 initialScreenPoint0, Vector2 initialScreenPoint1, Vector2 initialGroundPoint0, Vector2 initialGroundPoint1)
            : base(guiUtils, input, sceneManager, view, viewController)
        {
            this.initialFingerId0 = fingerId0;
            this.initialFingerId1 = fingerId1;
            this.initialScreenPoint0 = initialScreenPoint0;
            this.initialScreenPoint1 = initialScreenPoint1;
            this.initialGroundPoint0 = initialGroundPoint0;
            this.initialGroundPoint1 = initialGroundPoint1;
            var segment = initialGroundPoint1 - initialGroundPoint0;
            // Atan2 gives radians in (-π, π], measured from the ground x axis toward its y axis.
            initialSegmentAngle = Mathf.Atan2(segment.y, segment.x);
        }

        public override void LateUpdate()
        {
            base.LateUpdate();
            if (newCameraTransformIsAvailable)
            {
                sceneManager.SetCameraPositionAndRotation(newCameraTransform.position, newCameraTransform.rotation);
                newCameraTransformIsAvailable = false;
            }
        }

        protected override ManipulationState HandleTwoPoints()
        {
            // If either original finger id is no longer in the dictionary, handling falls back to
            // the base class.
            if (screenPoints.ContainsKey(initialFingerId0) && screenPoints.ContainsKey(initialFingerId1))
            {
                var screenPoint0 = screenPoints[initialFingerId0];
                var screenPoint1 = screenPoints[initialFingerId1];

                if (!isRotatingNotElevating)
                {
                    var screenPointOffset0 = screenPoint0 - initialScreenPoint0;
                    var screenPointOffset1 = screenPoint1 - initialScreenPoint1;

                    // Here "vertical" means upward (positive y) and steeper than horizontal; a
                    // zero offset counts as neither upward nor downward.
                    var isOffset0MainlyVertical = (screenPointOffset0.y > 0) && (Mathf.Abs(screenPointOffset0.y) > Mathf.Abs(screenPointOffset0.x));
                    var isOffset0MainlyVerticalDownwards = (screenPointOffset0.y < 0) && (Mathf.Abs(screenPointOffset0.y) > Mathf.Abs(screenPointOffset0.x));

                    var isOffset1MainlyVertical = (screenPointOffset1.y > 0) && (Mathf.Abs(screenPointOffset1.y) > Mathf.Abs(screenPointOffset1.x));
                    var isOffset1MainlyVerticalDownwards = (screenPointOffset1.y < 0) && (Mathf.Abs(screenPointOffset1.y) > Mathf.Abs(screenPointOffset1.x));

                    var screenPointMovement = screenPointOffset0.magnitude + screenPointOffset1.magnitude;

                    // The switch to elevation needs no threshold: offsets such as (0,1) and (0,2)
                    // already move both fingers mostly upward and trigger it.
                    if ((isOffset0MainlyVertical && isOffset1MainlyVertical) || (isOffset0MainlyVerticalDownwards && isOffset1MainlyVerticalDownwards))
                    {                                         
                        Dispose();
                        return new ManipulationStateElevatingCamera(guiUtils, input, sceneManager, view, viewController, initialScreenPoint0, initialScreenPoint1, screenPoint0, screenPoint1);
                    }
                    // The sum of both fingers' travel is compared with 1% of screen height rounded
                    // up; e.g. a height of 720 needs more than 8 pixels combined.
                    if (screenPointMovement > Math.Ceiling(Screen.height*MovementThresholdForIdentifyingGesture))
                    {
                        isRotatingNotElevating = true;    
                    }
                }

                Vector2 groundPoint0;
                Vector2 groundPoint1;

                if (
                    GroundCoordFromScreenPoint(screenPoint0, out groundPoint0)
                    &&
                    GroundCoordFromScreenPoint(screenPoint1, out groundPoint1)
                    )
                {
                    SafeDebug.Log("New screen points: " + screenPoint0 + ", " + screenPoint1 + ". Ground Points: " + groundPoint0 + ", " + groundPoint1);

                    // Transform is a reference type, so this is the main camera's own Transform;
                    // the position and rotation changes below move the camera directly, and
                    // LateUpdate passes the same values to the scene manager.
                    newCameraTransform = Camera.main.transform;

                    // Negating the view ray directions makes them point from the ground back
                    // toward the camera.
                    var rayDirection0 = -Camera.main.ScreenPointToRay(new Vector3(screenPoint0.x, screenPoint0.y)).direction;
                    var rayDirection1 = -Camera.main.ScreenPointToRay(new Vector3(screenPoint1.x, screenPoint1.y)).direction;

                    // The rays start at the original ground points, so the camera is placed where
                    // those points would appear under the current finger positions.
                    var rayOrigin0 = new Vector3(initialGroundPoint0.x, 0, initialGroundPoint0.y);
                    var ray0 = new Ray(rayOrigin0, rayDirection0);

                    
                    var rayOrigin1 = new Vector3(initialGroundPoint1.x, 0, initialGroundPoint1.y);
                    var ray1 = new Ray(rayOrigin1, rayDirection1);
                    
                    
                    Vector3 newCameraPoint;

                    // The near-meeting point of the two rays becomes the camera position; parallel
                    // rays leave the position as it was.
                    if (RayIntersection(ray0, ray1, out newCameraPoint))
                    {
                        newCameraTransform.position = newCameraPoint;
                        newCameraTransformIsAvailable = true;
                    }

                    Vector2 intersection;
                    // Rotation is applied only when the line through the original ground points
                    // and the line through the current ones are not parallel.
                    if (LineIntersection(initialGroundPoint0, initialGroundPoint1, groundPoint0, groundPoint1, out intersection))
                    {
                        var newSegment = groundPoint1 - groundPoint0;
                        var newSegmentAngle = Mathf.Atan2(newSegment.y, newSegment.x);
                        var angleDifferenceRadians = newSegmentAngle - initialSegmentAngle;
                        // This wraps the difference into [-π, π] so the shorter turn is used; e.g.
                        // going from 170° to -170° gives -340°, which wraps to 20°.
                        if (angleDifferenceRadians > Mathf.PI)
                        {
                            angleDifferenceRadians -= 2f * Mathf.PI;
                        }
                        else if (angleDifferenceRadians < -Mathf.PI)
                        {
                            angleDifferenceRadians += 2f * Mathf.PI;
                        }

                        var newRotationDegrees = Mathf.Rad2Deg * angleDifferenceRadians;
                        
                        // Rotating about the vertical axis through the camera's own position
                        // changes its heading without moving it.
                        newCameraTransform.RotateAround(newCameraTransform.position, Vector3.up, newRotationDegrees);

                        if (newCameraTransform.up.y < 0)
                        {
                            // camera going upside down
                            newCameraTransform.up = -newCameraTransform.up;
                        }

                        newCameraTransformIsAvailable = true;
                    }
                    return this;
                }
                else
                {
                    // If either touch misses the ground, the gesture ends and control returns to a
                    // plain state.
                    ManipulationState viewState = new ManipulationState(guiUtils, input, sceneManager, view);
                    viewState.Init(viewController);
                    Dispose();
                    return viewState;
                }

            }
            return base.HandleTwoPoints();
        }

        /// <summary>
        /// Finds where the infinite lines through p1–p2 and p3–p4 cross, using the determinant
        /// form. It returns false and a zero vector when the denominator is approximately zero,
        /// i.e. for parallel or degenerate lines. Example: lines (0,0)-(1,1) and (0,1)-(1,0) give a
        /// denominator of -2 and an intersection of (0.5,0.5).
        /// </summary>
        public static bool LineIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out Vector2 intersection)
        {
            intersection = new Vector2();
            bool found = false;
            var denominator = (p1.x - p2.x)*(p3.y - p4.y) - (p1.y - p2.y)*(p3.x - p4.x);
            if (!(Mathf.Approximately(denominator, 0)))
            {
                var interX = ((p1.x*p2.y - p1.y*p2.x)*(p3.x - p4.x) - (p1.x - p2.x)*(p3.x*p4.y - p3.y*p4.x))/denominator;
                var interY = ((p1.x*p2.y - p1.y*p2.x)*(p3.y - p4.y) - (p1.y - p2.y)*(p3.x*p4.y - p3.y*p4.x))/denominator;
                intersection.x = interX;
                intersection.y = interY;
                found = true;
            }
            return found;
        }
        // Two non-parallel lines which may or may not touch each other have a point on which the distance between the lines is minimal.
        // The line segment between this two points is the common perpendicular to both lines.
        // 
        // Source: http://wiki.unity3d.com/index.php?title=3d_Math_functions
        private static bool RayIntersection(Ray ray0, Ray ray1, out Vector3 intersectionPoint)
        {
            bool isValid = false;
            // These are the coefficients of the closest-approach equations: b is the dot product
            // of the two directions, and c and f project the origin difference T onto each
            // direction. Ray normalises its direction, so a and e are 1.
            float a = Vector3.Dot(ray0.direction, ray0.direction);
            float b = Vector3.Dot(ray0.direction, ray1.direction);
            float e = Vector3.Dot(ray1.direction, ray1.direction);
            Vector3 T = ray0.origin - ray1.origin;
            float c = Vector3.Dot(ray0.direction, T);
            float f = Vector3.Dot(ray1.direction, T);
            float cDenominator = (a * e - b * b);
            // a·e − b² is zero when the directions are parallel, since no single closest pair
            // exists then; the method returns false with Vector3.zero.
            if (!Mathf.Approximately(cDenominator, 0))
            {
                isValid = true;
                // cRay0 and cRay1 are the distances along each ray to the closest points; they can
                // be negative, which places the point behind that ray's origin.
                float cRay0 = (b * f - e * c) / cDenominator;
                float cRay1 = (a * f - b * c) / cDenominator;
                var closestPointRay0 = ray0.GetPoint(cRay0);
                var closestPointRay1 = ray1.GetPoint(cRay1);
                // Returns the midpoint of the two closest points; for rays that really cross, this
                // is the crossing point itself.
                intersectionPoint = (closestPointRay0 + closestPointRay1) * 0.5f;
            }
            else
            {
                intersectionPoint = Vector3.zero;
            }
            return isValid;
        }
    }
}
