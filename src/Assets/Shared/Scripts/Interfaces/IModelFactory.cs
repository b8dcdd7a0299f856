/*
 * Creates map rects, hidden grid squares, bare square meshes and miniatures.
 * CreateMapTotallingRect takes a pool of square mesh game objects. CreateMiniature fills a given
 * MiniatureBehaviour instead of returning one.
 */
using System;
using UnityEngine;
using ZalraDor;

public interface IModelFactory
{
	IMapTotallingRect CreateMapTotallingRect(bool showGrid, Rect area, IArrayWrapper<GameObject> squareMeshPool);
	IMapRect CreateMapRect(bool visible, bool showGrid, Rect area);
	IMapGrid CreateMapSquareHidden(bool showGrid);
	GameObject CreateMapSquareMeshOnly();

	void CreateMiniature(MiniatureBehaviour miniature, int size, Texture texture, Guid assetID, Guid guid, bool invisible, IMultiplayerManager multiplayer, string escapedName);
}
