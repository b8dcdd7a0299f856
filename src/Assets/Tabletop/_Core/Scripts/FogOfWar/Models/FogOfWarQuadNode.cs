/*
 * Quadtree node that breaks an axis-aligned rectangle into pieces matching quadrant boundaries.
 * LayRect recurses into the quadrants the rectangle overlaps, clipping it at each midline. When a
 * piece's edges exactly equal a node's area, it creates a map rect model there and stops. Clear
 * walks the same tree, destroying the rect GameObjects and emptying child slots. AllVisible and
 * AllHidden start false and have private setters.
 */
using System;
using UnityEngine;
using ZalraDor;

public class FogOfWarQuadNode
{
	/// <summary>
	/// Child slots as LayRect fills them: 0 lower-x/lower-y, 1 upper-x/lower-y, 2 lower-x/upper-y,
	/// 3 upper-x/upper-y.
	/// </summary>
	protected const int MaxChildren = 4;
	protected Rect area;
	protected IModelFactory modelFactory;
	protected ISettingsInfo settingsInfo;
	protected IMapRect mapRect;
	protected FogOfWarQuadNode[] children = new FogOfWarQuadNode[MaxChildren];



	/// <summary>
	/// Ordered the same as the child slots: (-,-), (+,-), (-,+), (+,+).
	/// </summary>
	private static Vector2 offset00 = new Vector2(-0.5f, -0.5f);
	private static Vector2 offset10 = new Vector2(0.5f, -0.5f);
	private static Vector2 offset01 = new Vector2(-0.5f, 0.5f);
	private static Vector2 offset11 = new Vector2(0.5f, 0.5f);
	protected static Vector2[] childOffsets = new Vector2[] { offset00, offset10, offset01, offset11 };

	public bool AllVisible { get; private set; }

	public bool AllHidden { get; private set; }

	

	public FogOfWarQuadNode(Rect area, IModelFactory modelFactory, ISettingsInfo settingsInfo)
	{
		this.area = area;
		this.modelFactory = modelFactory;
		this.settingsInfo = settingsInfo;
		this.AllVisible = false;
		this.AllHidden = false;
	}

	/// <summary>
	/// Recursive teardown. The node's own rect object is destroyed, then each child is cleared
	/// before its slot is nulled.
	/// </summary>
	public void Clear()
	{
		if (mapRect != null)
		{
			UnityEngine.Object.Destroy(mapRect.GameObject);
		}

		for (int i = 0; i < MaxChildren; ++i)
		{
			var child = children[i];
			if (child != null)
			{
				child.Clear();
				children[i] = null;
			}
		}
	}

	/// <summary>
	/// Quadrants are built from area.width alone, so the area is assumed square. Recursion stops
	/// only on an exact float match with a node's area. Example: area (-2,-2,4,4) with rect
	/// (-1,-1)-(1,1) splits at (0,0) into all four quadrants. The lower-left piece (-1,-1)-(0,0) in
	/// quadrant (-2,-2,2,2) splits again at (-1,-1), where only the upper-right test passes. Its
	/// area (-1,-1,1,1) matches exactly.
	/// </summary>
	public void LayRect(float xMin, float yMin, float xMax, float yMax)
	{
		SafeDebug.Log("LayDownMapRect() with : " + xMin + ", " + yMin + ", " + xMax + ", " + yMax);
		if (xMin == area.xMin && yMin == area.yMin && xMax == area.xMax && yMax == area.yMax)
		{
			mapRect = modelFactory.CreateMapRect(true, settingsInfo.ShowGrid, area);
			return;
		}

		Vector2 middle = area.center;
		float halfWidth = area.width * 0.5f;

		var tl = false;
		var tr = false;
		var bl = false;
		var br = false;

		// The comparisons are strict, so a rect whose edge lies exactly on a midline does not
		// enter the quadrant beyond it. With middle.x 0 and xMax 0, the right-hand quadrants stay
		// unset.
		if (xMin < middle.x)
		{
			if (yMin < middle.y)
			{
				tl = true;
			}

			if (yMax > middle.y)
			{
				bl = true;
			}
		}

		if (yMin < middle.y)
		{
			if (xMin < middle.x)
			{
				tl = true;
			}

			if (xMax > middle.x)
			{
				tr = true;
			}
		}

		if (xMax > middle.x)
		{
			if (yMin < middle.y)
			{
				tr = true;
			}

			if (yMax > middle.y)
			{
				br = true;
			}
		}

		if (yMax > middle.y)
		{
			if (xMin < middle.x)
			{
				bl = true;
			}

			if (xMax > middle.x)
			{
				br = true;
			}
		}
		// Each child receives the rect clipped with Min/Max against the midpoint, and replaces
		// whatever was already in its slot.
		if (tl)
		{
			var tlArea = new Rect(area.xMin, area.yMin, halfWidth, halfWidth);
			var tlNode = new FogOfWarQuadNode(tlArea, modelFactory, settingsInfo);
			tlNode.LayRect(xMin, yMin, Mathf.Min(xMax, middle.x), Mathf.Min(yMax, middle.y));
			children[0] = tlNode;
		}

		if (tr)
		{
			var trArea = new Rect(middle.x, area.yMin, halfWidth, halfWidth);
			var trNode = new FogOfWarQuadNode(trArea, modelFactory, settingsInfo);
			trNode.LayRect(Mathf.Max(xMin, middle.x), yMin, xMax, Mathf.Min(yMax, middle.y));
			children[1] = trNode;
		}

		if (bl)
		{
			var blArea = new Rect(area.xMin, middle.y, halfWidth, halfWidth);
			var blNode = new FogOfWarQuadNode(blArea, modelFactory, settingsInfo);
			blNode.LayRect(xMin, Mathf.Max(yMin, middle.y), Mathf.Min(xMax, middle.x), yMax);
			children[2] = blNode;
		}

		if (br)
		{
			var brArea = new Rect(middle.x, middle.y, halfWidth, halfWidth);
			var brNode = new FogOfWarQuadNode(brArea, modelFactory, settingsInfo);
			brNode.LayRect(Mathf.Max(xMin, middle.x), Mathf.Max(yMin, middle.y), xMax, yMax);
			children[3] = brNode;
		}
	}
}
