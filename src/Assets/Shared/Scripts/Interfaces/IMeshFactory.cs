/*
 * Builds meshes for a map rect and for a miniature silhouette cut from a portrait.
 */
using UnityEngine;

public interface IMeshFactory
{
	Mesh CreateMapRect(Rect area);
	Mesh CreateMiniatureSilhouette(int sizeCategory, Texture2D portrait);
}
