/*
 * Root node that starts on the unit rect. NewMap only replaces its area with the given map bounds.
 */
using UnityEngine;
using ZalraDor;
using ZalraDor.Models;

public class FogOfWarTree : FogOfWarNode
{
	public FogOfWarTree(IModelFactory modelFactory, ISettingsInfo settingsInfo)
		: base(new Rect(0,0, 1, 1), modelFactory, settingsInfo)
	{
	}

	public void NewMap(float minX, float minZ, float maxX, float maxZ, Texture2D blankTex)
	{
		area = new Rect(minX, minZ, maxX - minX, maxZ - minZ);
	}
}
