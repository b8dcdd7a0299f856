/*
 * Combining rect that also reports all-hidden, all-visible and its visible positions.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IMapTotallingRect : IMapCombiningRect
{
	bool AllHidden { get; }
	bool AllVisible { get; }
	List<Vector3> VisiblePositions { get; }

	bool PositionIsVisible(Vector3 position);
}
