/*
 * Gesture methods change only the wanted pose and pass it through Limited. LateUpdate then moves
 * the current pose a step toward it each frame, and Apply writes the result to the main camera and
 * raises CameraMoved. Panning, the Set methods and SetLimits change the current pose as well and
 * call Apply at once, so nothing is left to ease. Keep the two poses passing through Limited;
 * PositionOf and RotationOf assume an elevation from 10 to 90 degrees and a target at y = 0.
 */
using System;
using UnityEngine;
using ZalraDor;

/// <summary>
/// The camera that orbits over the tabletop. Its pose is a target on the ground (y = 0), a distance from that
/// target, a heading around the vertical and an elevation above the ground; the scene's main camera is placed from it.
/// Moves that follow a finger (panning, pinching) take effect at once; the others set a wanted pose that the camera
/// eases toward in LateUpdate. The target is kept on the map and the distance within limits from the map's size.
/// </summary>
public class CameraController : ICameraController, ICameraInfo
{
    #region Constants.
    public const float MinElevationDegrees = 10f;
    public const float MaxElevationDegrees = 90f;          // Straight down: the top-down view.
    public const float HomeElevationDegrees = 45f;
    public const float HomeHeadingDegrees = 180f;          // Looking from +z toward -z, as the default scene does.
    public const float MinDistance = 1.5f;
    private const float MaxDistanceWithoutMap = 60f;
    /// <summary>
    /// With a map, the largest distance is twice the map size, but never less than
    /// MaxDistanceWithoutMap.
    /// </summary>
    private const float MaxDistanceInMapSizes = 2f;
    private const float DefaultMapSize = 10f;
    private const float DefaultFieldOfViewDegrees = 60f;
    /// <summary>
    /// Leaves a 10% border around the map when framing it.
    /// </summary>
    private const float ExtentsMargin = 1.1f;
    /// <summary>
    /// Used as t = 8 * deltaTime per frame, so the camera covers about 13% of the remaining gap at
    /// 60 fps.
    /// </summary>
    private const float SmoothingPerSecond = 8f;
    /// <summary>
    /// The poses count as equal when every part is closer than these thresholds; see HasArrived.
    /// </summary>
    private const float ArrivedDistance = 0.001f;
    private const float ArrivedDegrees = 0.01f;
    /// <summary>
    /// Forward directions with |y| at or above this, which is within about 2.6 degrees of vertical,
    /// take their heading from the up vector instead.
    /// </summary>
    private const float VerticalThreshold = 0.999f;
    #endregion // Constants.

    #region Variables.
    private OrbitPose current;
    private OrbitPose wanted;
    private bool hasLimits;
    private Vector2 mapOffset;
    private float mapSize;
    private bool renderingIsEnabled;
    private Camera mainCamera;              // Kept: Camera.main no longer finds it while rendering is disabled.
    #endregion // Variables.

    #region Events.
    public event Action CameraMoved;
    #endregion // Events.

    #region Constructor.
    public CameraController()
    {
        hasLimits = false;
        mapOffset = Vector2.zero;
        mapSize = DefaultMapSize;
        renderingIsEnabled = true;

        // Set first because PoseFromRay falls back to the current pose when the camera's forward
        // vector has no length.
        current = new OrbitPose(Vector3.zero, 10f, HomeHeadingDegrees, HomeElevationDegrees);
        Camera camera = MainCamera;
        if (camera != null)
        {
            current = PoseFromRay(camera.transform.position, camera.transform.rotation * Vector3.forward, camera.transform.rotation * Vector3.up);
        }
        // Starting with wanted equal to current keeps LateUpdate from easing on the first frame.
        wanted = current;
    }
    #endregion // Constructor.

    #region Properties.
    public float ElevationDegrees { get { return current.Elevation; } }

    public bool IsMoving { get { return !HasArrived(current, wanted); } }

    public Vector3 Position { get { return PositionOf(current); } }

    /// <summary>
    /// Keeps the first camera found; Camera.main is only asked again while nothing has been found.
    /// </summary>
    private Camera MainCamera
    {
        get
        {
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
            }
            return mainCamera;
        }
    }

    public bool RenderingIsEnabled
    {
        get { return renderingIsEnabled; }
        set
        {
            renderingIsEnabled = value;
            Camera camera = MainCamera;
            if (camera != null)
            {
                camera.enabled = value;
            }
            if (!value)
            {
                // Nothing is drawn, so there is nothing to ease: finish any move now.
                current = wanted;
                Apply();
            }
        }
    }

    public Quaternion Rotation { get { return RotationOf(current); } }

    public Vector3 Up { get { return RotationOf(current) * Vector3.up; } }
    #endregion // Properties.

    #region Methods.
    public Vector3 CurrentTargetAt0Y()
    {
        return new Vector3(current.Target.x, 0f, current.Target.z);
    }

    public void ElevateBy(float degrees)
    {
        wanted.Elevation += degrees;
        wanted = Limited(wanted);
    }

    public void LateUpdate()
    {
        if (IsMoving)
        {
            // At 60 fps t is about 8 * 0.0167 = 0.133, so the gap shrinks geometrically. Frames of
            // 0.125 s or longer, and disabled rendering, jump straight to the wanted pose.
            float t = renderingIsEnabled ? Mathf.Clamp01(SmoothingPerSecond * Time.deltaTime) : 1f;
            current.Target = Vector3.Lerp(current.Target, wanted.Target, t);
            current.Distance = Mathf.Lerp(current.Distance, wanted.Distance, t);
            // LerpAngle goes the short way round, so easing from 170 to -170 covers 20 degrees
            // through 180, not 340.
            current.Heading = Mathf.LerpAngle(current.Heading, wanted.Heading, t);
            current.Elevation = Mathf.Lerp(current.Elevation, wanted.Elevation, t);
            // Snapping to the exact wanted pose makes IsMoving false, so later frames stop calling
            // Apply and raising CameraMoved.
            if (HasArrived(current, wanted))
            {
                current = wanted;
            }
            Apply();
        }
    }

    public void MoveCameraToTarget(Vector2 target)
    {
        // The Vector2's y becomes world z.
        wanted.Target = new Vector3(target.x, 0f, target.y);
        wanted = Limited(wanted);
    }

    public void RotateCameraAround(Vector2 centreOfRotation, float degrees)
    {
        Vector3 centre = new Vector3(centreOfRotation.x, 0f, centreOfRotation.y);
        // Swings the target around the centre and turns the heading by the same angle, so the view
        // pivots about that ground point.
        wanted.Target = centre + Quaternion.AngleAxis(degrees, Vector3.up) * (wanted.Target - centre);
        wanted.Heading += degrees;
        wanted = Limited(wanted);
    }

    public void RotateCameraAroundTarget(float degrees)
    {
        wanted.Heading += degrees;
        wanted = Limited(wanted);
    }

    public void SendHome()
    {
        SafeDebug.Log("CameraController.SendHome()");
        // Sets only the wanted pose, so the camera eases home in LateUpdate.
        wanted = Limited(new OrbitPose(MapCentre(), DistanceToShowMap(), HomeHeadingDegrees, HomeElevationDegrees));
    }

    public void SetLimits(float mapSize, Vector2 mapOffset)
    {
        SafeDebug.Log("CameraController.SetLimits(" + mapSize + ", " + mapOffset + ")");
        hasLimits = true;
        this.mapSize = mapSize;
        this.mapOffset = mapOffset;
        // Both poses are clamped into the new bounds and applied, so the camera jumps there
        // instead of easing.
        current = Limited(current);
        wanted = Limited(wanted);
        Apply();
    }

    public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
    {
        current = Limited(PoseFromRay(position, rotation * Vector3.forward, rotation * Vector3.up));
        wanted = current;
        Apply();
    }

    public void SetPositionAndTarget(Vector3 position, Vector3 target)
    {
        // The current heading's direction stands in for the up vector, so looking straight down
        // keeps the present heading.
        current = Limited(PoseFromRay(position, target - position, HeadingDirection(current.Heading)));
        wanted = current;
        Apply();
    }

    public void ShowMapExtents()
    {
        // Unlike SendHome, this keeps the heading and elevation.
        wanted.Target = MapCentre();
        wanted.Distance = DistanceToShowMap();
        wanted = Limited(wanted);
    }

    public void TranslateHorizontallyBy(Vector2 translation)
    {
        Vector3 displacement = new Vector3(translation.x, 0f, translation.y);
        // Shifting both poses by the same amount keeps any easing still under way, while the
        // finger's move takes effect in this frame.
        current.Target += displacement;
        wanted.Target += displacement;
        current = Limited(current);
        wanted = Limited(wanted);
        Apply();
    }

    public Vector3 WorldToScreenPoint(Vector3 worldPosition)
    {
        return MainCamera.WorldToScreenPoint(worldPosition);
    }

    public void ZoomOut(float zoomOut)
    {
        // A value of 0.1 gives 1.1 times the distance, and -0.5 halves it. Limited raises anything
        // below MinDistance, including the 0 that -1 gives.
        wanted.Distance *= (1f + zoomOut);
        wanted = Limited(wanted);
    }

    private void Apply()
    {
        Camera camera = MainCamera;
        if (camera != null)
        {
            camera.transform.position = PositionOf(current);
            camera.transform.rotation = RotationOf(current);
        }
        // Raised even when no camera was found.
        if (CameraMoved != null)
        {
            CameraMoved();
        }
    }

    private float DistanceToShowMap()
    {
        float fieldOfView = DefaultFieldOfViewDegrees;
        float aspect = 1f;
        Camera camera = MainCamera;
        if (camera != null)
        {
            fieldOfView = camera.fieldOfView;
            aspect = camera.aspect;
        }
        float tanHalfVertical = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        // With an aspect below 1 the horizontal half-angle is the narrower one, so the map has to
        // fit that width. Example: at 60 degrees and aspect 1, tan 30 is about 0.577, and a map of
        // size 10 gives 10 * 0.5 * 1.1 / 0.577, about 9.53.
        float tanHalf = Mathf.Min(tanHalfVertical, tanHalfVertical * aspect);
        return mapSize * 0.5f * ExtentsMargin / tanHalf;
    }

    private static bool HasArrived(OrbitPose from, OrbitPose to)
    {
        // Comparing squared lengths avoids a square root, and DeltaAngle treats 179.995 and
        // -179.995 as 0.01 apart.
        return (from.Target - to.Target).sqrMagnitude < ArrivedDistance * ArrivedDistance
            && Mathf.Abs(from.Distance - to.Distance) < ArrivedDistance
            && Mathf.Abs(Mathf.DeltaAngle(from.Heading, to.Heading)) < ArrivedDegrees
            && Mathf.Abs(from.Elevation - to.Elevation) < ArrivedDegrees;
    }

    private static Vector3 HeadingDirection(float headingDegrees)
    {
        float radians = headingDegrees * Mathf.Deg2Rad;
        // Heading 0 faces +z, 90 faces +x and 180 faces -z. PoseFromRay's Atan2(x, z) is the
        // inverse of this.
        return new Vector3(Mathf.Sin(radians), 0f, Mathf.Cos(radians));
    }

    private OrbitPose Limited(OrbitPose pose)
    {
        pose.Elevation = Mathf.Clamp(pose.Elevation, MinElevationDegrees, MaxElevationDegrees);
        // Wraps the heading into [-180, 180): 190 becomes Repeat(370, 360) - 180 = -170.
        pose.Heading = Mathf.Repeat(pose.Heading + 180f, 360f) - 180f;
        // For example, a map of size 50 allows distances up to 100.
        float maxDistance = hasLimits ? Mathf.Max(MaxDistanceWithoutMap, mapSize * MaxDistanceInMapSizes) : MaxDistanceWithoutMap;
        pose.Distance = Mathf.Clamp(pose.Distance, MinDistance, maxDistance);
        Vector3 target = pose.Target;
        target.y = 0f;
        // The target stays inside a square of side mapSize centred on mapOffset.
        if (hasLimits)
        {
            float half = mapSize * 0.5f;
            target.x = Mathf.Clamp(target.x, mapOffset.x - half, mapOffset.x + half);
            target.z = Mathf.Clamp(target.z, mapOffset.y - half, mapOffset.y + half);
        }
        pose.Target = target;
        return pose;
    }

    private Vector3 MapCentre()
    {
        return new Vector3(mapOffset.x, 0f, mapOffset.y);
    }

    /// <summary>
    /// The pose of a camera at position looking along forward, its target being where it looks at the ground.
    /// upWhenVertical gives the heading when the camera looks straight down.
    /// </summary>
    private OrbitPose PoseFromRay(Vector3 position, Vector3 forward, Vector3 upWhenVertical)
    {
        if (forward.sqrMagnitude <= 0f)
        {
            // The current pose is returned as it is, without passing through Limited.
            return current;
        }
        forward.Normalize();
        Vector3 heading = forward;
        if (Mathf.Abs(forward.y) >= VerticalThreshold)
        {
            // When looking down, the camera's up vector points the way the view faces. When
            // looking up, it points the opposite way, so it is negated.
            heading = (forward.y < 0f) ? upWhenVertical : -upWhenVertical;
        }
        float headingDegrees = Mathf.Atan2(heading.x, heading.z) * Mathf.Rad2Deg;
        // A camera looking upward gives a negative angle, which is raised to MinElevationDegrees.
        float elevation = Mathf.Asin(Mathf.Clamp(-forward.y, -1f, 1f)) * Mathf.Rad2Deg;
        elevation = Mathf.Clamp(elevation, MinElevationDegrees, MaxElevationDegrees);
        // The height never goes below 1.5 * sin 10 degrees, about 0.26, so a camera at or below
        // ground still gets a positive distance.
        float height = Mathf.Max(position.y, MinDistance * Mathf.Sin(MinElevationDegrees * Mathf.Deg2Rad));
        // Example: at height 10 and 45 degrees, distance is 10 / 0.707, about 14.14, and the
        // target lies 10 units ahead along the heading.
        float distance = height / Mathf.Sin(elevation * Mathf.Deg2Rad);
        float groundDistance = distance * Mathf.Cos(elevation * Mathf.Deg2Rad);
        Vector3 target = new Vector3(position.x, 0f, position.z) + HeadingDirection(headingDegrees) * groundDistance;
        return new OrbitPose(target, distance, headingDegrees, elevation);
    }

    private static Vector3 PositionOf(OrbitPose pose)
    {
        // Steps back from the target along the viewing direction. At elevation 90 this puts the
        // camera Distance straight above the target.
        return pose.Target - (RotationOf(pose) * Vector3.forward) * pose.Distance;
    }

    private static Quaternion RotationOf(OrbitPose pose)
    {
        // The pitch about x comes first, so a positive elevation tilts the view down; the yaw
        // about y then turns it to the heading.
        return Quaternion.AngleAxis(pose.Heading, Vector3.up) * Quaternion.AngleAxis(pose.Elevation, Vector3.right);
    }
    #endregion // Methods.

    #region Types.
    /// <summary>
    /// A value type, so statements such as wanted.Elevation += degrees change that field in place,
    /// and assignments copy the whole pose.
    /// </summary>
    private struct OrbitPose
    {
        public Vector3 Target;
        public float Distance;
        public float Heading;
        public float Elevation;

        public OrbitPose(Vector3 target, float distance, float heading, float elevation)
        {
            Target = target;
            Distance = distance;
            Heading = heading;
            Elevation = elevation;
        }
    }
    #endregion // Types.
}
