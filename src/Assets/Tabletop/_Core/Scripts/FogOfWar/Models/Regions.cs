/*
 * Holds rectangles and square positions that make up visible fog regions. AddRange appends another
 * set's entries, keeping duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

public class Regions
{
	public List<Rect> Areas = new List<Rect>();
	public List<Vector3> Positions = new List<Vector3>();

	public void AddRange(Regions regions)
	{
		Areas.AddRange (regions.Areas);
		Positions.AddRange(regions.Positions);
	}
}
