/*
 * Root of the fog quadtree, centred on the origin. The constructor ignores its bounds and starts
 * at (-1,-1,2,2). NewMap resizes the root before laying the map rect into it.
 */
using UnityEngine;
using ZalraDor;
using ZalraDor.Models;

public class FogOfWarQuadTree : FogOfWarQuadNode
{
	public FogOfWarQuadTree(float minX, float minY, float maxX, float maxY, IModelFactory modelFactory, ISettingsInfo settingsInfo)
		: base(new Rect(-1, -1, 2, 2), modelFactory, settingsInfo)
	{
	}

	public void NewMap(float minX, float minZ, float maxX, float maxZ, Texture2D blankTex)
	{
		// Uses the largest of |minX|, |minZ|, maxX and maxZ, rounded up. The root then spans -p to
		// p on both axes, where p is the MathUtil result.
		int powOf2 = MathUtil.PowerOf2EqualOrGreaterThan(Mathf.CeilToInt(Mathf.Max(Mathf.Abs(minX), Mathf.Abs(minZ), maxX, maxZ)));

		for (int i = 0; i < MaxChildren; i++)
		{
			children[i] = null;
		}

		float halfPowOf2 = powOf2;
		area = new Rect(-halfPowOf2, -halfPowOf2, halfPowOf2 * 2f, halfPowOf2 * 2f);

		var newMap = new Rect(minX, minZ, maxX - minX, maxZ - minZ);

		SafeDebug.Log("NewMap()");
		LayRect(newMap.xMin, newMap.yMin, newMap.xMax, newMap.yMax);
	}
}
