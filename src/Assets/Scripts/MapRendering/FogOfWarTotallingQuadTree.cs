/*
 * Keeps fog-of-war visibility in a quad tree whose leaves own totalling fog rects and whose
 * interior nodes cache AllHidden and AllVisible summaries of their subtrees. NewMapAsync sizes a
 * square root around the origin and lays the map rectangle into it one child at a time, each step
 * continuing from the previous step's callback through the shared sub-frame task queue. Visibility
 * edits descend to the leaves and mark every node they pass dirty. OptimizeDirtyAsync and the
 * optimizeImmediately paths then recompute the summaries bottom-up, so a parent's Optimize reads
 * children that are already refreshed. PositionIsVisible and GetVisibleRegions stop at the first
 * node whose flag or leaf rect answers them.
 */
using System;
using UnityEngine;
using ZalraDor;

public class FogOfWarTotallingQuadNode
{
    protected const int MaxChildren = 4;

    /// <summary>
    /// Largest width at which a node whose area lies wholly inside the map rectangle becomes a
    /// leaf; larger nodes, and nodes only partly covered, keep splitting.
    /// </summary>
    protected const int MaxSize = 16;

    protected Rect area;

    protected FogOfWarTotallingQuadNode[] children = new FogOfWarTotallingQuadNode[4];

    /// <summary>
    /// True when this node's summary flags may be out of date. New nodes start dirty, and Optimize,
    /// the leaf branch of the callback-driven LayRectAsync and the end of that method all clear it.
    /// </summary>
    protected bool dirty = true;

    protected IModelFactory modelFactory;

    /// <summary>
    /// Set only on leaves, inside a queued task; while it is null, the node passes every query and
    /// edit on to its children.
    /// </summary>
    protected IMapTotallingRect mapRect;

#region Child offsets
    /// <summary>
    /// Offsets of each child's centre from this node's centre, in units of half the node's width,
    /// in the same index order as children.
    /// </summary>
    private static Vector2 offset00 = new Vector2(-0.5f, -0.5f), offset10 = new Vector2(0.5f, -0.5f),
        offset01 = new Vector2(-0.5f, 0.5f), offset11 = new Vector2(0.5f, 0.5f);
    protected static Vector2[] childOffsets = { offset00, offset10, offset01, offset11 };
#endregion Child offsets

    protected ISettingsInfo settingsInfo;

    protected ISubFrameTaskQueue subFrameTaskQueue;

    public FogOfWarTotallingQuadNode(Rect area, IModelFactory modelFactory, ISettingsInfo settingsInfo, ISubFrameTaskQueue subFrameTaskQueue)
    {
        this.area = area;
        this.modelFactory = modelFactory;
        this.settingsInfo = settingsInfo;
        this.subFrameTaskQueue = subFrameTaskQueue;
        this.AllVisible = false;
        this.AllHidden = false;
    }

    /// <summary>
    /// The summary flags change only in Optimize and when a node is laid, so after an edit without
    /// optimization they can still give the previous answer. Both flags false means the subtree is
    /// mixed or has not been computed yet.
    /// </summary>
    public bool AllHidden { get; private set; }

    public bool AllVisible { get; private set; }

    /// <summary>
    /// Destroys the leaf's fog rect game object, recursively clears and drops all children, and
    /// resets both summary flags to false.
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
    /// Collects visible ground into visibleRegions, visiting no deeper than it has to: a wholly
    /// visible node adds its area, or one position at its min corner with y 0 when it is 1 unit
    /// wide or less. A leaf that is not wholly visible adds its rect's visible positions, and any
    /// other node recurses into its children.
    /// </summary>
    public void GetVisibleRegions(Regions visibleRegions)
    {
        // AllVisible is checked before mapRect, so a fully visible leaf reports a single area
        // instead of its individual positions.
        if (AllVisible)
        {
            if (area.width > 1)
                visibleRegions.Areas.Add(area);
            else
                visibleRegions.Positions.Add(new Vector3(area.xMin, 0, area.yMin));
        }
        else if (mapRect != null)
            visibleRegions.Positions.AddRange(mapRect.VisiblePositions);
        else
        {
            for (int i = 0; i < MaxChildren; i++)
            {
                var child = children[i];
                if (child != null)
                    child.GetVisibleRegions(visibleRegions);
            }
        }
    }

    /// <summary>
    /// Searches the subtree for an interior node that has an empty child slot, stopping at the
    /// first one found; leaves count as having none. Example: a root whose map reaches only
    /// quadrants 0 and 2 returns true at once.
    /// </summary>
    public bool IsNotLeafAndHasANullChild()
    {
        if (mapRect != null)
            return false;

        var ret = false;
        for (var i = 0; i < MaxChildren; i++)
        {
            var child = children[i];
            if (child != null)
            {
                if (child.IsNotLeafAndHasANullChild())
                {
                    ret = true;
                    break;
                }
            }
            else
            {
                ret = true;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Answers from the cached flags first, then from a leaf rect, and otherwise follows the one
    /// child whose quadrant contains the position's x and z. A quadrant without a child lies
    /// outside the laid map and counts as hidden.
    /// </summary>
    public bool PositionIsVisible(Vector3 position)
    {
        if (AllHidden)
            return false;

        if (AllVisible)
            return true;

        if (mapRect != null)
            return mapRect.PositionIsVisible(position);

        var center = area.center;
        int index = 0;

        if (position.x >= center.x)
            index |= 1;
        if (position.z >= center.y)
            index |= 2;

        var child = children[index];
        if (child != null)
            return child.PositionIsVisible(position);
        return false;
    }

    /// <summary>
    /// Lays every covered quadrant in one pass: each child is created and laid straight away, and
    /// only the creation of leaf rects is deferred to the queue. Strict centre comparisons stop an
    /// edge lying exactly on the centre line from creating a child on the far side.
    /// </summary>
    public void LayRectAsync(float xMin, float yMin, float xMax, float yMax, IArrayWrapper<GameObject> squareMeshPool)
    {
        bool isLeaf = area.width <= MaxSize && xMin == area.xMin && yMin == area.yMin && xMax == area.xMax && yMax == area.yMax;

        if (isLeaf)
        {
            // instantiate the gameObject on the sub-frame queue:
            subFrameTaskQueue.Enqueue(() =>
            { 
                mapRect = modelFactory.CreateMapTotallingRect(settingsInfo.ShowGrid, area, squareMeshPool);
                this.AllHidden = true;
                this.AllVisible = false;
            });
            return;
        }

        // Example: area (-32,-32,64,64) has centre (0,0) and halfWidth 32. A part from (-10,-5) to
        // (20,12) reaches all four quadrants, giving child 0 (-10,-5)-(0,0), child 1
        // (0,-5)-(20,0), child 2 (-10,0)-(0,12) and child 3 (0,0)-(20,12).
        Vector2 center = area.center;
        float halfWidth = area.width * 0.5f;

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
            FogOfWarTotallingQuadNode child = new FogOfWarTotallingQuadNode(new Rect(area.xMin, area.yMin, halfWidth, halfWidth),
                modelFactory, settingsInfo, subFrameTaskQueue);
            child.LayRectAsync(xMin, yMin, Mathf.Min(xMax, center.x), Mathf.Min(yMax, center.y), squareMeshPool);
            children[0] = child;
        }

        if (c2)
        {
            FogOfWarTotallingQuadNode child = new FogOfWarTotallingQuadNode(new Rect(center.x, area.yMin, halfWidth, halfWidth),
                modelFactory, settingsInfo, subFrameTaskQueue);
            child.LayRectAsync(Mathf.Max(xMin, center.x), yMin, xMax, Mathf.Min(yMax, center.y), squareMeshPool);
            children[1] = child;
        }

        if (c3)
        {
            FogOfWarTotallingQuadNode child = new FogOfWarTotallingQuadNode(new Rect(area.xMin, center.y, halfWidth, halfWidth),
                modelFactory, settingsInfo, subFrameTaskQueue);
            child.LayRectAsync(xMin, Mathf.Max(yMin, center.y), Mathf.Min(xMax, center.x), yMax, squareMeshPool);
            children[2] = child;
        }

        if (c4)
        {
            FogOfWarTotallingQuadNode child = new FogOfWarTotallingQuadNode(new Rect(center.x, center.y, halfWidth, halfWidth),
                modelFactory, settingsInfo, subFrameTaskQueue);
            child.LayRectAsync(Mathf.Max(xMin, center.x), Mathf.Max(yMin, center.y), xMax, yMax, squareMeshPool);
            children[3] = child;
        }
    }

    /// <summary>
    /// Lays children one at a time: each call builds only the first covered child at or after
    /// childIndex, and that child's completion re-enters this method with the following index. When
    /// no covered child is left, the node marks itself hidden and clean and calls onComplete
    /// directly. Completion therefore reaches the caller only after the last leaf in the subtree
    /// has been created.
    /// </summary>
    public void LayRectAsync(float xMin, float yMin, float xMax, float yMax, int childIndex, IArrayWrapper<GameObject> squareMeshPool, Action onComplete)
    {
        bool isLeaf = area.width <= MaxSize && xMin == area.xMin && yMin == area.yMin && xMax == area.xMax && yMax == area.yMax;

        if (isLeaf)
        {
            // instantiate the gameObject on the sub-frame queue:
            subFrameTaskQueue.Enqueue(() =>
            {
                // Unlike the one-pass variant, the leaf is recombined and marked clean as soon as
                // it is created, and onComplete is called inside the same queued task.
                mapRect = modelFactory.CreateMapTotallingRect(settingsInfo.ShowGrid, area, squareMeshPool);
                mapRect.Recombine();
                this.AllHidden = true;
                this.AllVisible = false;
                this.dirty = false;

                onComplete();
            });
            return;
        }

        Vector2 center = area.center;
        float halfWidth = area.width * 0.5f;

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

        // Example: if only c1 and c3 are set, index 0 builds child 0. Its callback re-enters with
        // 1, which skips c2 and builds child 2. The callback with 3 then finds nothing left and
        // finishes the node.
        if (c1 && childIndex <= 0)
        {
            FogOfWarTotallingQuadNode child = new FogOfWarTotallingQuadNode(new Rect(area.xMin, area.yMin, halfWidth, halfWidth),
                modelFactory, settingsInfo, subFrameTaskQueue);
            child.LayRectAsync(xMin, yMin, Mathf.Min(xMax, center.x), Mathf.Min(yMax, center.y), 0, squareMeshPool,
                delegate
                {
                    LayRectAsync(xMin, yMin, xMax, yMax, 1, squareMeshPool, onComplete);
                });
            children[0] = child;
        }

        else if (c2 && childIndex <= 1)
        {
            FogOfWarTotallingQuadNode child = new FogOfWarTotallingQuadNode(new Rect(center.x, area.yMin, halfWidth, halfWidth),
                modelFactory, settingsInfo, subFrameTaskQueue);
            child.LayRectAsync(Mathf.Max(xMin, center.x), yMin, xMax, Mathf.Min(yMax, center.y), 0, squareMeshPool,
                delegate
                {
                    LayRectAsync(xMin, yMin, xMax, yMax, 2, squareMeshPool, onComplete);
                });
            children[1] = child;
        }

        else if (c3 && childIndex <= 2)
        {
            FogOfWarTotallingQuadNode child = new FogOfWarTotallingQuadNode(new Rect(area.xMin, center.y, halfWidth, halfWidth),
                modelFactory, settingsInfo, subFrameTaskQueue);
            child.LayRectAsync(xMin, Mathf.Max(yMin, center.y), Mathf.Min(xMax, center.x), yMax, 0, squareMeshPool,
                delegate
                {
                    LayRectAsync(xMin, yMin, xMax, yMax, 3, squareMeshPool, onComplete);
                });
            children[2] = child;
        }

        else if (c4 && childIndex <= 3)
        {
            FogOfWarTotallingQuadNode child = new FogOfWarTotallingQuadNode(new Rect(center.x, center.y, halfWidth, halfWidth),
                modelFactory, settingsInfo, subFrameTaskQueue);
            child.LayRectAsync(Mathf.Max(xMin, center.x), Mathf.Max(yMin, center.y), xMax, yMax, 0, squareMeshPool,
                delegate
                {
                    LayRectAsync(xMin, yMin, xMax, yMax, 4, squareMeshPool, onComplete);
                });
            children[3] = child;
        }
        else
        {
            // These values match what Optimize would compute from children that are all hidden,
            // with empty slots counting against AllVisible only.
            this.AllHidden = true;
            this.AllVisible = false;
            this.dirty = false;
            onComplete();
        }
    }

    /// <summary>
    /// A leaf recombines its rect and copies the rect's flags. An interior node starts with both
    /// flags true and lets each child clear them: a hidden child clears AllVisible, a child that is
    /// not hidden clears AllHidden, and a child that is not wholly visible clears AllVisible. A
    /// missing child clears only AllVisible, so empty quadrants outside the map do not stop a node
    /// counting as all hidden.
    /// </summary>
    private void Optimize()
    {
        if (mapRect != null)
        {
            mapRect.Recombine();
            AllHidden = mapRect.AllHidden;
            AllVisible = mapRect.AllVisible;
        }
        else
        {
            AllHidden = true;
            AllVisible = true;
            // Example: children hidden, null, hidden, hidden give AllHidden true and AllVisible
            // false. Children visible, visible, null, visible give both flags false, because the
            // null slot rules out AllVisible and the visible children rule out AllHidden.
            for (int i = 0; i < MaxChildren; ++i)
            {
                var child = children[i];
                if (child != null)
                {
                    if (child.AllHidden)
                        AllVisible = false;
                    else
                        AllHidden = false;
                    if (child.AllVisible == true)
                        AllHidden = false;
                    else
                        AllVisible = false;
                }
                else
                {
                    AllVisible = false;
                }
            }
        }
        this.dirty = false;
    }

    /// <summary>
    /// Post-order walk over dirty nodes: children are visited in index order, each child's
    /// completion continuing with the next index. This node's own Optimize runs only after its last
    /// child, so it reads fresh child flags. Clean nodes complete synchronously, and their subtrees
    /// are skipped.
    /// </summary>
    public void OptimizeDirtyAsync(int currentChildIndex, Action onComplete)
    {
        if (dirty)
        {
            if (mapRect != null)
            {
                // A leaf recombines inside a queued task and then queues its callback, so each
                // leaf's work and the continuation of the walk fall into separate queue steps.
                subFrameTaskQueue.Enqueue(() =>
                {
                    Optimize();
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
                    // An interior Optimize only reads child flags, so it runs inline before the
                    // callback is queued.
                    Optimize();
                    this.dirty = false;
                    subFrameTaskQueue.Enqueue(onComplete);
                }
            }
        }
        else
        {
            onComplete();
        }
    }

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
    /// Marks every node on the path dirty at once, then changes the leaf rect in a queued task.
    /// With optimizeImmediately the leaf runs Optimize, and each ancestor on the way back runs
    /// OptimizeDirtyAsync. The child on the path is already clean by then, so that walk
    /// re-optimizes the ancestor plus any other children left dirty by earlier edits.
    /// </summary>
    public void SetVisibilityAsync(Vector3 position, bool visible, bool optimizeImmediately, Action onComplete)
    {
        dirty = true;
        if (mapRect != null)
            subFrameTaskQueue.Enqueue(() =>
            {
                mapRect.SetVisibility(position, visible);
                if (optimizeImmediately)
                {
                    Optimize();
                }
                subFrameTaskQueue.Enqueue(onComplete);
            });
        else
        {
            var center = area.center;
            int index = 0;

            if (position.x >= center.x)
                index |= 1;
            if (position.z >= center.y)
                index |= 2;

            var child = children[index];
            // A missing child means the position lies outside the laid map; the callback still
            // runs, so chained callers can finish.
            if (child != null)
                child.SetVisibilityAsync(position, visible, optimizeImmediately, delegate
                {
                    if (optimizeImmediately)
                        OptimizeDirtyAsync(0, onComplete);
                    else
                        onComplete();
                });
            else
                onComplete();
        }
    }

    /// <summary>
    /// Visits children one after another through their callbacks, sets each leaf rect in a queued
    /// task, and marks every node dirty whether or not anything changed. With optimizeImmediately
    /// each leaf optimizes itself and each interior node optimizes after its last child, so the
    /// flags are correct when onComplete runs. Without it, a later OptimizeDirtyAsync has to walk
    /// the whole tree.
    /// </summary>
    public void SetVisibilityAllAsync(bool visible, int currentChildIndex, bool optimizeImmediately, Action onComplete)
    {
        if (mapRect != null)
            subFrameTaskQueue.Enqueue(() =>
            {
                mapRect.SetVisibilityAll(visible);
                dirty = true;
                if (optimizeImmediately)
                    OptimizeDirtyAsync(0, onComplete);
                else
                     subFrameTaskQueue.Enqueue(onComplete);
            });
        else
        {
            if (currentChildIndex < MaxChildren)
            {
                int nextChildIndex = currentChildIndex + 1;
                var child = children[currentChildIndex];
                if (child != null)
                    child.SetVisibilityAllAsync(visible, 0, optimizeImmediately, delegate
                    {
                        SetVisibilityAllAsync(visible, nextChildIndex, optimizeImmediately, onComplete);
                    });
                else
                    SetVisibilityAllAsync(visible, nextChildIndex, optimizeImmediately, onComplete);
            }
            else
            {
                dirty = true;
                if (optimizeImmediately)
                    OptimizeDirtyAsync(0, onComplete);
                else
                    onComplete();
            }
        }
    }

    /// <summary>
    /// If the rectangle equals or contains this node's area, the whole subtree is set visible in
    /// one call; otherwise only overlapping children are visited. Example: with a root of
    /// (-32,-32,64,64), a rectangle (0,0,32,32) matches child 3 exactly, which becomes wholly
    /// visible. The other three children are skipped because they only share an edge with the
    /// rectangle.
    /// </summary>
    public void SetVisibleAsync(Rect newlyVisibleArea, bool optimizeImmediately, Action onComplete)
    {
        if (newlyVisibleArea == area)
        {
            SetVisibilityAllAsync(true, 0, optimizeImmediately, onComplete);
            return;
        }
        else if (newlyVisibleArea.xMin <= area.xMin && newlyVisibleArea.yMin <= area.yMin
            && newlyVisibleArea.xMax >= area.xMax && newlyVisibleArea.yMax >= area.yMax)
        {
            SetVisibilityAllAsync(true, 0, optimizeImmediately, onComplete);
            return;
        }

        SetVisibleChildrenAsync(newlyVisibleArea, 0, optimizeImmediately, onComplete);
    }

    /// <summary>
    /// Steps through the children by index, each overlapping child's completion moving on to the
    /// next; Unity's Rect.Overlaps ignores rects that only share an edge. A node with no children,
    /// such as a leaf, goes straight to the end. Once every index is done, the node optimizes
    /// itself if asked.
    /// </summary>
    private void SetVisibleChildrenAsync(Rect newlyVisibleArea, int currentChildIndex, bool optimizeImmediately, Action onComplete)
    {
        if (currentChildIndex >= MaxChildren)
        {
            if (optimizeImmediately)
                OptimizeDirtyAsync(0, onComplete);
            else
                onComplete();
            return;
        }

        int nextChildIndex = currentChildIndex + 1;
        var child = children[currentChildIndex];
        if (child != null && child.area.Overlaps(newlyVisibleArea))
        {
            // Only nodes with an overlapping child are marked dirty, so the final optimize step
            // revisits just the touched paths.
            this.dirty = true;
            child.SetVisibleAsync(newlyVisibleArea, optimizeImmediately, delegate
            {
                SetVisibleChildrenAsync(newlyVisibleArea, nextChildIndex, optimizeImmediately, onComplete);
            });
        }
        else
            SetVisibleChildrenAsync(newlyVisibleArea, nextChildIndex, optimizeImmediately, onComplete);
    }
}

/// <summary>
/// Version of the quad tree using totalling rects to draw the fog.
/// </summary>
public class FogOfWarTotallingQuadTree : FogOfWarTotallingQuadNode, IFogOfWarTree
{
    /// <summary>
    /// Pool of 256 square meshes, created once per tree and passed to the factory for every leaf
    /// rect it builds.
    /// </summary>
    private ArrayWrapper<GameObject> squareMeshPool = new ArrayWrapper<GameObject>(256);

    /// <summary>
    /// The root starts as the 2-by-2 square around the origin until NewMapAsync resizes it.
    /// </summary>
    public FogOfWarTotallingQuadTree(IModelFactory modelFactory, ISettingsInfo settingsInfo, ISubFrameTaskQueue subFrameTaskQueue)
        : base(new Rect(-1, -1, 2, 2), modelFactory, settingsInfo, subFrameTaskQueue)
    {
        for(int i = 0; i < 256; ++i)
        {
            squareMeshPool[i] = modelFactory.CreateMapSquareMeshOnly();
        }
    }

    /// <summary>
    /// Builds a fresh Regions on every read by walking the tree, so each read repeats the
    /// traversal.
    /// </summary>
    public Regions VisibleRegions
    {
        get
        {
            var ret = new Regions();
            GetVisibleRegions(ret);
            return ret;
        }
    }

    /// <summary>
    /// Interface view of the root's summary flag, current as of the last optimization or lay.
    /// </summary>
    bool IFogOfWarTree.AllHidden { get { return AllHidden; } }

    /// <summary>
    /// Drops the old tree and sets the root to a square centred on the origin, with a half-width
    /// equal to the largest map extent rounded by MathUtil.PowerOf2EqualOrGreaterThan. It then lays
    /// the map rectangle child by child. onComplete fires after the last leaf is created, with
    /// every node hidden and clean.
    /// </summary>
    public void NewMapAsync(float minX, float minZ, float maxX, float maxZ, Texture2D blankTex, Action onComplete)
    {
        Clear();
        int width = MathUtil.PowerOf2EqualOrGreaterThan(Mathf.CeilToInt(Mathf.Max(Mathf.Abs(minX), Mathf.Abs(minZ), maxX, maxZ)));
        for (int i = 0; i < MaxChildren; i++)
            children[i] = null;
        // The computed width serves as the half-width: if it were 32, the root would span -32 to
        // 32 on both axes.
        float halfWidth = width;
        area = new Rect(-halfWidth, -halfWidth, halfWidth * 2, halfWidth * 2);
        Rect mapArea = new Rect(minX, minZ, maxX - minX, maxZ - minZ);
        LayRectAsync(mapArea.xMin, mapArea.yMin, mapArea.xMax, mapArea.yMax, 0, squareMeshPool, onComplete);
    }

    public void OptimizeDirtyAsync(Action onComplete)
    {
        OptimizeDirtyAsync(0, onComplete);
    }

    /// <summary>
    /// This overload always optimizes as it goes, so the summary flags are current when onComplete
    /// runs.
    /// </summary>
    public void SetVisibilityAllAsync(bool visible, Action onComplete)
    {
        SetVisibilityAllAsync(visible, 0, true, onComplete);
    }

    // Explicit implementation of IFogOfWarTree interface 
    void IFogOfWarTree.Clear()
    {
        this.Clear();
    }

    bool IFogOfWarTree.PositionIsVisible(Vector3 position)
    {
        return this.PositionIsVisible(position);
    }

    void IFogOfWarTree.SetGridded(bool gridded)
    {
        this.SetGridded(gridded);
    }

    void IFogOfWarTree.SetVisibilityAsync(Vector3 position, bool visible, bool optimizeImmediately, Action onComplete)
    {
        SetVisibilityAsync(position, visible, optimizeImmediately, onComplete);
    }

    void IFogOfWarTree.SetVisibleAsync(Rect newlyVisible, bool optimizeImmediately, Action onComplete)
    {
        SetVisibleAsync(newlyVisible, optimizeImmediately, onComplete);
    }
}
