/*
 * Holds which map positions are visible under fog of war and answers AllHidden, VisibleRegions and
 * point queries. NewMapAsync sets the bounds. The visibility setters take an optimizeImmediately
 * flag, and OptimizeDirtyAsync is the separate optimizing pass.
 */
using System;
using UnityEngine;
using ZalraDor;

public interface IFogOfWarTree
{
	bool AllHidden { get; }
	Regions VisibleRegions { get; }

	void Clear();
	bool PositionIsVisible(Vector3 position);

	void NewMapAsync(float minX, float minZ, float maxX, float maxZ, Texture2D blankTex, Action onComplete);
	void OptimizeDirtyAsync(Action onComplete);
	void SetGridded(bool gridded);
	void SetVisibilityAsync(Vector3 position, bool visible, bool optimizeImmediately, Action onComplete);
	void SetVisibilityAllAsync(bool visible, Action onComplete);
	void SetVisibleAsync(Rect newlyVisible, bool optimizeImmediately, Action onComplete);
}
