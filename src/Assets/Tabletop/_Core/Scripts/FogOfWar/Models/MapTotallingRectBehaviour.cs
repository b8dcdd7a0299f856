/*
 * Keeps a visible/hidden flag per unit square of a rect, draws visible and hidden squares as two
 * meshes, and totals them into AllVisible and AllHidden. Init sets the flags from one initial
 * value. SetVisibility changes single flags without touching meshes or totals, so Recombine must
 * follow to redraw and recompute them. SetVisibilityAll sets meshes, totals and flags together.
 * VisiblePositions and PositionIsVisible read the flags directly, so they reflect SetVisibility
 * calls even before Recombine. Mesh swaps go through ReplaceMesh, which destroys the old shared
 * mesh first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using ZalraDor;
using ZalraDor.Models;

public class MapTotallingRectBehaviour : MonoBehaviour, IMapCombiningRect, IMapTotallingRect
{
#region Serialized Variables
	public MeshFilter HiddenMeshFilter;
	public MeshRenderer HiddenMeshRenderer;
	public MeshFilter VisibleMeshFilter;
	public MeshRenderer VisibleMeshRenderer;
#endregion // Serialized Variables



	#region Private Variables
	private Rect area;
	private bool gridded = true;
	private IMaterialFactory materialFactory;
	private IMeshFactory meshFactory;
	private IModelFactory modelFactory;
	/// <summary>
	/// Recombine reads entries 0..n-1. When both kinds of square exist, the pool must hold at least
	/// as many objects as the larger group.
	/// </summary>
	private IArrayWrapper<GameObject> squareMeshPool;
	/// <summary>
	/// Keys are (x, 0, y) with integer coordinates: the rect's y axis is stored in z.
	/// </summary>
	private Dictionary<Vector3, bool> squares;
	#endregion // Private Variables



	#region Public Properties
	/// <summary>
	/// Both totals are updated by Init, Recombine and SetVisibilityAll. After SetVisibility alone
	/// they can be stale.
	/// </summary>
	public bool AllHidden { get; private set; }

	public bool AllVisible { get; private set; }

	/// <summary>
	/// Builds a new list on each read, in dictionary enumeration order.
	/// </summary>
	public List<Vector3> VisiblePositions
	{
		get
		{
			List<Vector3> visible = new List<Vector3>(squares.Count);
			foreach(Vector3 position in squares.Keys)
			{
				if (squares[position])
				{
					visible.Add(position);
				}
			}
			return visible;
		}
	}

	public GameObject GameObject { get { return this.gameObject; } }

	public bool Gridded
	{
		get
		{
			return gridded;
		}
		set
		{
			gridded = value;
			if (gridded)
			{
				VisibleMeshRenderer.sharedMaterial = materialFactory.MapRectVisibleWithGridMaterial;
				HiddenMeshRenderer.sharedMaterial = materialFactory.MapRectHiddenWithGridMaterial;
			}
			else
			{
				VisibleMeshRenderer.sharedMaterial = materialFactory.MapRectVisibleMaterial;
				HiddenMeshRenderer.sharedMaterial = materialFactory.MapRectHiddenMaterial;
			}
		}
	}
	#endregion // Public Properties



#region Unity Methods
	private void Start()
	{
	}

	private void Update()
	{
	}
#endregion // Unity Methods



	#region Public Methods
	/// <summary>
	/// For an empty area the totals still come out as one true and one false, unlike Recombine,
	/// which leaves both false.
	/// </summary>
	public void Init(Rect area, bool visible, bool gridded, IMaterialFactory materialFactory, IMeshFactory meshFactory, ModelFactory modelFactory, IArrayWrapper<GameObject> squareMeshPool)
	{
		AllVisible = visible;
		AllHidden = !visible;

		this.area = area;
		this.materialFactory = materialFactory;
		this.meshFactory = meshFactory;
		this.squareMeshPool = squareMeshPool;
		// Set through the property after materialFactory is assigned, so the setter can pick
		// materials.
		this.Gridded = gridded;

		// Example: area (0,0,3,2) adds 6 keys, x 0..2 and y 0..1. Bounds are truncated by the int
		// casts.
		int size = (int)(area.width * area.height);
		squares = new Dictionary<Vector3, bool>(size);
		int xMax = (int)area.xMax;
		int yMax = (int)area.yMax;
		for (int x = (int)area.xMin; x < xMax; ++x)
		{
			for (int y = (int)area.yMin; y < yMax; ++y)
			{
				var position = new Vector3(x, 0, y);
				squares.Add(position, visible);
			}
		}
		
		this.modelFactory = modelFactory;
	}

	/// <returns> 
	/// True if the position in question was visible, false otherwise.
	/// </returns>
	public bool PositionIsVisible(Vector3 position)
	{
		bool result;
		if (squares.TryGetValue(position, out result))
		{
			return result;
		}
		return false;
	}

	/// <summary>
	/// Note that if you make any changes via SetVisibility, you must call this.
	/// </summary>
	public void Recombine()
	{
		Stopwatch watch = new Stopwatch();
		watch.Start();

		// Both totals are reset first. Only the single-kind branches set one of them, so a mix
		// leaves both false.
		AllHidden = false;
		AllVisible = false;

		Vector3 gameObjectPosition = transform.position;

		int count = squares.Count;
		var visible = new List<Vector3>(count);
		var hidden = new List<Vector3>(count);
		foreach (var square in squares)
		{
			if (square.Value)
			{
				visible.Add(square.Key);
			}
			else
			{
				hidden.Add(square.Key);
			}
		}
		int visibleCount = visible.Count;
		int hiddenCount = hidden.Count;

		if (visibleCount > 0)
		{
			if (hiddenCount == 0)
			{
				AllVisible = true;
				// Every square is visible, so a single full-area mesh replaces per-square
				// combining.
				ReplaceMesh(VisibleMeshFilter, meshFactory.CreateMapRect(this.area));
			}
			else
			{
				// Each visible square borrows a pool object placed at its position minus this
				// object's position. Its mesh and world matrix feed CombineMeshes.
				var combiners = new CombineInstance[visibleCount];
				for (int i = 0; i < visibleCount; ++i)
				{
					var position = visible[i];
					var squareMesh = squareMeshPool[i];
					squareMesh.transform.position = position - gameObjectPosition;
					var meshFilter = squareMesh.GetComponent<MeshFilter>();
					combiners[i].mesh = meshFilter.sharedMesh;
					combiners[i].transform = squareMesh.transform.localToWorldMatrix;
				}
				ReplaceMesh(VisibleMeshFilter, new Mesh());
				VisibleMeshFilter.mesh.CombineMeshes(combiners);
			}
		}
		else
		{
			ReplaceMesh(VisibleMeshFilter, null);
		}

		if (hiddenCount > 0)
		{
			if (visibleCount == 0)
			{
				AllHidden = true;
				ReplaceMesh(HiddenMeshFilter, meshFactory.CreateMapRect(this.area));
			}
			else
			{
				// Reuses the pool from index 0. The visible mesh has already been combined by this
				// point, so moving the objects does not alter it.
				var combiners = new CombineInstance[hiddenCount];
				for (int i = 0; i < hiddenCount; ++i)
				{
					var position = hidden[i];
					var squareMesh = squareMeshPool[i];
					squareMesh.transform.position = position - gameObjectPosition;
					var meshFilter = squareMesh.GetComponent<MeshFilter>();
					combiners[i].mesh = meshFilter.sharedMesh;
					combiners[i].transform = squareMesh.transform.localToWorldMatrix;
				}
				ReplaceMesh(HiddenMeshFilter, new Mesh());
				HiddenMeshFilter.mesh.CombineMeshes(combiners);
			}
		}
		else
		{
			ReplaceMesh(HiddenMeshFilter, null);
		}

		watch.Stop();
	}
	/// <summary>
	/// Positions outside the rect are ignored without logging. Redrawing and totals wait for
	/// Recombine.
	/// </summary>
	public void SetVisibility(Vector3 position, bool visible)
	{
		bool dummy;
		if (squares.TryGetValue(position, out dummy))
		{
			squares[position] = visible;
		}
	}
	/// <summary>
	/// The totals are updated at once here, with no Recombine needed. The keys are copied before
	/// writing values so that enumeration is not disturbed.
	/// </summary>
	public void SetVisibilityAll(bool visible)
	{
		var mesh = meshFactory.CreateMapRect(this.area);

		if (visible)
		{
			HiddenMeshFilter.mesh = null;
			VisibleMeshFilter.mesh = mesh;
			AllHidden = false;
			AllVisible = true;
		}
		else
		{
			HiddenMeshFilter.mesh = mesh;
			VisibleMeshFilter.mesh = null;
			AllHidden = true;
			AllVisible = false;
		}

		int count = squares.Count;
		var squareKeys = new Vector3[count];
		squares.Keys.CopyTo(squareKeys, 0);
		for (int i = 0; i < count; ++i)
		{
			squares[squareKeys[i]] = visible;
		}
	}
	#endregion // Public Methods

	/// <summary>
	/// Destroys the previous shared mesh before assigning, so each swap drops the old mesh. Passing
	/// null clears the filter.
	/// </summary>
	private void ReplaceMesh(MeshFilter filter, Mesh mesh)
	{
		if (filter.sharedMesh != null)
		{
			Destroy(filter.sharedMesh);
		}
		filter.mesh = mesh;
	}
}
