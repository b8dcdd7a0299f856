/*
 * Builds a quad tree over a square centred on the origin and routes fog-of-war edits down to nodes
 * whose mapRect is set. NewMap sizes the root to cover the map bounds. LayRectAsync then clips the
 * map rectangle into child quadrants until a node matches its clipped piece or reaches unit width.
 * SetVisibility follows one path chosen by the position's x and z, marking each node it passes
 * dirty. OptimizeDirtyAsync later walks the dirty nodes in child order through the shared
 * sub-frame task queue, and reports completion through chained callbacks. Children are stored by
 * quadrant index: bit 0 is set for the upper x half and bit 1 for the upper y (world z) half.
 */
using UnityEngine;
using System;
using ZalraDor;

public class FogOfWarCombiningQuadNode
{
    protected const int MaxChildren = 4;

    /// <summary>
    /// Largest width at which a node whose area lies wholly inside the map rectangle becomes a leaf
    /// instead of splitting further.
    /// </summary>
    protected const int MaxSize = 16;

    protected Rect area;

    protected FogOfWarCombiningQuadNode[] children = new FogOfWarCombiningQuadNode[4];

    /// <summary>
    /// Set by SetVisibility on every node along its path and cleared by OptimizeDirtyAsync; new
    /// nodes start dirty, so the first optimization pass visits them.
    /// </summary>
    protected bool dirty = true;

    protected IModelFactory modelFactory;

    /// <summary>
    /// When set, this node handles visibility itself, and SetVisibility and SetGridded do not
    /// descend into its children.
    /// </summary>
    protected IMapCombiningRect mapRect;

#region Child offsets
    /// <summary>
    /// Offsets of each child's centre from this node's centre, in units of half the node's width,
    /// listed in the same index order as children.
    /// </summary>
    private static Vector2 offset00 = new Vector2(-0.5f, -0.5f), offset10 = new Vector2(0.5f, -0.5f),
        offset01 = new Vector2(-0.5f, 0.5f), offset11 = new Vector2(0.5f, 0.5f);
    protected static Vector2[] childOffsets = { offset00, offset10, offset01, offset11 };
#endregion Child offsets

    protected ISettingsInfo settingsInfo;

    /// <summary>
    /// Shared by every node of a tree; deferred work and completion callbacks all go through it.
    /// </summary>
    protected ISubFrameTaskQueue subFrameTaskQueue;

    public FogOfWarCombiningQuadNode(Rect area, IModelFactory modelFactory, ISettingsInfo settingsInfo, ISubFrameTaskQueue subFrameTaskQueue)
    {
        this.area = area;
        this.modelFactory = modelFactory;
        this.settingsInfo = settingsInfo;
        this.subFrameTaskQueue = subFrameTaskQueue;
        this.AllVisible = false;
        this.AllHidden = false;
    }

    public bool AllHidden { get; private set; }

    public bool AllVisible { get; private set; }

    /// <summary>
    /// Destroys this node's fog rect game object, then recursively clears and drops all children,
    /// leaving an empty node with both summary flags false.
    /// </summary>
    public void Clear()
    {
        if (mapRect != null)
        {
            UnityEngine.Object.Destroy(mapRect.GameObject);
            mapRect = null;
        }

        for (int i = 0; i < MaxChildren; i++)
        {
            var child = children[i];
            if (child != null)
            {
                child.Clear();
                children[i] = null;
            }
        }
        AllHidden = false;
        AllVisible = false;
    }

    /// <summary>
    /// The arguments are the part of the map rectangle that lies inside this node's area. A node
    /// becomes a leaf when that part equals its whole area and it is at most MaxSize wide, or
    /// whenever it is 1 unit wide or less. Otherwise every quadrant the part extends into gets a
    /// new child, with the part clipped to that quadrant.
    /// </summary>
    public void LayRectAsync(float xMin, float yMin, float xMax, float yMax, GameObject[] squareMeshPool)
    {
        bool isLeaf = (xMin == area.xMin && yMin == area.yMin && xMax == area.xMax && yMax == area.yMax && area.width <= MaxSize)
            || area.width <= 1f;

        if (isLeaf)
        {
            // A leaf's flag is set later, from a queued task, and not during this call.
            subFrameTaskQueue.Enqueue(() => 
            {
                AllHidden = true;
            });
            return;
        }

        // Example: area (-32,-32,64,64) has centre (0,0) and halfWidth 32; a part from (-10,-5) to
        // (20,12) reaches all four quadrants, so child 0 receives (-10,-5)-(0,0) and child 3
        // receives (0,0)-(20,12).
        Vector2 center = area.center;
        float halfWidth = area.width * 0.5f;

        // The comparisons are strict, so an edge lying exactly on the centre line creates no child
        // on the far side: xMax 0 with centre x 0 leaves c2 and c4 false.
        bool c1 = false, c2 = false, c3 = false, c4 = false;

        if (xMin < center.x)
        {
            if (yMin < center.y)
                c1 = true;
            if (yMax > center.y)
                c3 = true;
        }

        if (yMin < center.y)
        {
            if (xMin < center.x)
                c1 = true;
            if (xMax > center.x)
                c2 = true;
        }

        if (xMax > center.x)
        {
            if (yMin < center.y)
                c2 = true;
            if (yMax > center.y)
                c4 = true;
        }

        if (yMax > center.y)
        {
            if (xMin < center.x)
                c3 = true;
            if (xMax > center.x)
                c4 = true;
        }

        if (c1)
        {
            var child = new FogOfWarCombiningQuadNode(new Rect(area.xMin, area.yMin, halfWidth, halfWidth),
                modelFactory, settingsInfo, subFrameTaskQueue);
            child.LayRectAsync(xMin, yMin, Mathf.Min(xMax, center.x), Mathf.Min(yMax, center.y), squareMeshPool);
            // The child is stored after its own subtree is laid; quadrants the map does not reach
            // keep a null slot.
            children[0] = child;
        }

        if (c2)
        {
            var child = new FogOfWarCombiningQuadNode(new Rect(center.x, area.yMin, halfWidth, halfWidth),
                modelFactory, settingsInfo, subFrameTaskQueue);
            child.LayRectAsync(Mathf.Max(xMin, center.x), yMin, xMax, Mathf.Min(yMax, center.y), squareMeshPool);
            children[1] = child;
        }

        if (c3)
        {
            var child = new FogOfWarCombiningQuadNode(new Rect(area.xMin, center.y, halfWidth, halfWidth),
                modelFactory, settingsInfo, subFrameTaskQueue);
            child.LayRectAsync(xMin, Mathf.Max(yMin, center.y), Mathf.Min(xMax, center.x), yMax, squareMeshPool);
            children[2] = child;
        }

        if (c4)
        {
            var child = new FogOfWarCombiningQuadNode(new Rect(center.x, center.y, halfWidth, halfWidth),
                modelFactory, settingsInfo, subFrameTaskQueue);
            child.LayRectAsync(Mathf.Max(xMin, center.x), Mathf.Max(yMin, center.y), xMax, yMax, squareMeshPool);
            children[3] = child;
        }
    }

    private void Optimise()
    {
        mapRect.Recombine();
    }

    /// <summary>
    /// Walks the children from currentChildIndex onward, one at a time, with each child's
    /// completion re-entering this method at the next index. A clean node completes at once without
    /// touching its subtree. A node with a fog rect recombines it in a queued task instead of
    /// visiting any children.
    /// </summary>
    public void OptimizeDirtyAsync(int currentChildIndex, Action onComplete)
    {
        if (dirty)
        {
            if (mapRect != null)
            {
                subFrameTaskQueue.Enqueue(() =>
                {
                    // this might be doing a lot of computing in one frame.
                    mapRect.Recombine();
                    dirty = false;
                    // The callback is queued rather than called, so the next step of the walk runs
                    // in a later queue task.
                    subFrameTaskQueue.Enqueue(onComplete);
                });
            }
            else
            {
                if (currentChildIndex < MaxChildren)
                {
                    int nextChildIndex = currentChildIndex + 1;
                    var child = children[currentChildIndex];
                    if (child != null)
                    {
                        child.OptimizeDirtyAsync(0, delegate
                        {
                            OptimizeDirtyAsync(nextChildIndex, onComplete);
                        });
                    }
                    else
                    {
                        OptimizeDirtyAsync(nextChildIndex, onComplete);
                    }
                }
                else
                {
                    dirty = false;
                    subFrameTaskQueue.Enqueue(onComplete);
                }
            }
        }
        else
        {
            // Called synchronously, so a walk that meets only clean nodes finishes within the
            // current call.
            onComplete();
        }
    }

    /// <summary>
    /// Pushes the grid flag down to every fog rect in the subtree; the descent stops at each node
    /// that has its own rect.
    /// </summary>
    public void SetGridded(bool gridded)
    {
        if (mapRect != null)
            mapRect.Gridded = gridded;
        else
        {
            for (int i = 0; i < MaxChildren; i++)
            {
                var child = children[i];
                if (child != null)
                    child.SetGridded(gridded);
            }
        }
    }

    /// <summary>
    /// Descends along a single path and marks each node on it dirty, even when the target quadrant
    /// has no child. Only the node holding a fog rect applies the change. The rect is recombined at
    /// once only with optimizeImmediately; otherwise a later OptimizeDirtyAsync does it.
    /// </summary>
    public void SetVisibility(Vector3 position, bool visible, bool optimizeImmediately)
    {
        dirty = true;
        if (mapRect != null)
        {
            mapRect.SetVisibility(position, visible);
            if (optimizeImmediately)
                mapRect.Recombine();
        }
        else
        {
            var center = area.center;
            // Index example: with centre (0,0), a position at x 3, z -2 sets only bit 0 and goes
            // to child 1. World z is compared with the rect's y, matching how NewMap builds the
            // map rect from minZ and maxZ.
            int index = 0;
            if (position.x >= center.x)
                index |= 1;
            if (position.z >= center.y)
                index |= 2;

            var child = children[index];
            if (child != null)
                child.SetVisibility(position, visible, optimizeImmediately);
        }
    }

    /// <summary>
    /// Applies to this node's own rect and to every child; unlike SetVisibility, it marks no node
    /// dirty.
    /// </summary>
    public void SetVisibilityAll(bool visible)
    {
        if (mapRect != null)
        {
            mapRect.SetVisibilityAll(visible);
        }

        for (int i = 0; i < MaxChildren; i++)
        {
            var child = children[i];
            if (child != null)
                child.SetVisibilityAll(visible);
        }

    }
}

/// <summary>
/// Version of the quad tree using combining rects to draw the fog.
/// </summary>
public class FogOfWarCombiningQuadTree : FogOfWarCombiningQuadNode
{
    /// <summary>
    /// Pool of 256 square meshes, created once per tree and passed down on every lay call.
    /// </summary>
    private GameObject[] squareMeshPool = new GameObject[256];

    /// <summary>
    /// The root starts as the 2-by-2 square around the origin until NewMap resizes it.
    /// </summary>
    public FogOfWarCombiningQuadTree(float minX, float minY, float maxX, float maxY,
        IModelFactory modelFactory, ISettingsInfo settingsInfo, ISubFrameTaskQueue subFrameTaskQueue)
        : base(new Rect(-1, -1, 2, 2), modelFactory, settingsInfo, subFrameTaskQueue)
    {
        for (int i = 0; i < 256; ++i)
        {
            squareMeshPool[i] = modelFactory.CreateMapSquareMeshOnly();
        }
    }

    /// <summary>
    /// Discards the previous tree and resizes the root to a square centred on the origin. Its
    /// half-width is the largest map extent rounded by MathUtil.PowerOf2EqualOrGreaterThan. The map
    /// rectangle is then laid into that square.
    /// </summary>
    public void NewMap(float minX, float minZ, float maxX, float maxZ, Texture2D blankTex)
    {
        Clear();
        int width = MathUtil.PowerOf2EqualOrGreaterThan(Mathf.CeilToInt(Mathf.Max(Mathf.Abs(minX), Mathf.Abs(minZ), maxX, maxZ)));
        for (int i = 0; i < MaxChildren; i++)
            children[i] = null;
        // The computed width serves as the half-width: if it were 32, the root area would become
        // (-32,-32) with a size of 64 by 64.
        float halfWidth = width;
        area = new Rect(-halfWidth, -halfWidth, halfWidth * 2, halfWidth * 2);
        Rect mapArea = new Rect(minX, minZ, maxX - minX, maxZ - minZ);
        SafeDebug.Log("NewMap()");
        LayRectAsync(mapArea.xMin, mapArea.yMin, mapArea.xMax, mapArea.yMax, squareMeshPool);
    }

    /// <summary>
    /// Starts the dirty-node walk at the root's first child; onComplete runs once the whole walk
    /// has finished.
    /// </summary>
    public void OptimizeDirtyAsync(Action onComplete)
    {
        OptimizeDirtyAsync(0, onComplete);
    }
}
