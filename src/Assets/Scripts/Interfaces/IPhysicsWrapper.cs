/*
 * Finds miniatures within a sphere, filtered by a Unity layer mask.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IPhysicsWrapper
{
	List<IMiniature> OverlapSphereForMiniatures(Vector3 position, float radius, int layerMask);
}
