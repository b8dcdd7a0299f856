/*
 * Returns the distinct miniatures that have a collider within a sphere.
 */
using System.Collections.Generic;
using UnityEngine;
using TorvaTia;

public class PhysicsWrapper : IPhysicsWrapper
{
	public PhysicsWrapper ()
	{
	}

	public List<IMiniature> OverlapSphereForMiniatures (Vector3 position, float radius, int layerMask)
	{
		List<IMiniature> minis = new List<IMiniature> ();
		Collider[] colliders = Physics.OverlapSphere (position, radius);
		
		foreach (var collider in colliders) {
			// Looks on the collider's root object, so colliders on child objects still map to
			// their miniature; Contains drops repeats.
			MiniatureBehaviour mini = collider.gameObject.transform.root.GetComponent<MiniatureBehaviour> ();
			if (mini != null && minis.Contains (mini) == false) {
				minis.Add (mini);
			}
		}
		
		return minis;
	}
}
