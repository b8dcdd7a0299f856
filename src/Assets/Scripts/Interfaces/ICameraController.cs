/*
 * Declares a tabletop camera. Its pose is read-only, and it moves by target, rotation, elevation,
 * zoom and horizontal translation, bounded by limits built from map size and offset. LateUpdate is
 * an ordinary method that its holder must call.
 */
using UnityEngine;

public interface ICameraController
{
	#region Properties
	float ElevationDegrees { get; }
	bool IsMoving { get; }
	Vector3 Position { get; }
	bool RenderingIsEnabled { get; set; }
	Quaternion Rotation { get; }
	#endregion

	#region Methods
	Vector3 CurrentTargetAt0Y();
	void ElevateBy(float degrees);
	void LateUpdate();
	void MoveCameraToTarget(Vector2 target);
	void RotateCameraAround(Vector2 centreOfRotation, float degrees);
	void RotateCameraAroundTarget(float degrees);
	void SendHome();
	void SetLimits(float mapSize, Vector2 mapOffset);
	void SetPositionAndRotation(Vector3 position, Quaternion rotation);
	void SetPositionAndTarget(Vector3 position, Vector3 target);
	void ShowMapExtents();
	void TranslateHorizontallyBy(Vector2 translation);
	void ZoomOut(float zoomOut);
	#endregion
}
