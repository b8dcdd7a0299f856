/*
 * Map area with a grid flag, per-position or whole-area visibility, and Recombine.
 */
using UnityEngine;

public interface IMapCombiningRect
{
	GameObject GameObject { get; }
	bool Gridded { get; set; }

	void Recombine();
	void SetVisibility(Vector3 position, bool visible);
	void SetVisibilityAll(bool visible);
}
