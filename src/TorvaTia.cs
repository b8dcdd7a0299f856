/*
 * Pairs a position with a rotation so both can be passed as one value.
 */
using UnityEngine;
using ZalraDor;

namespace TorvaTia {
	public struct Orientation {
		public Orientation(Vector3 position, Quaternion rotation) {
			Position = position;
			Rotation = rotation;
		}
		
		public Vector3 Position;
		public Quaternion Rotation;
	}
}
