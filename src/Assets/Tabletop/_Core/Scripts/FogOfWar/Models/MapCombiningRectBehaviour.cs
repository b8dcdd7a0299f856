/*
 * Keeps a visible/hidden flag per unit square of a rect and draws them as two meshes, one for
 * visible squares and one for hidden squares. Init must run first: it sets the factories, the pool
 * and the square dictionary. SetVisibility changes flags only, and Recombine rebuilds both meshes
 * from those flags. SetVisibilityAll sets the meshes and all flags directly in one step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using ZalraDor;

public class MapCombiningRectBehaviour : MonoBehaviour, IMapCombiningRect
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
	/// Recombine positions entries 0..n-1. When both kinds of square exist, the pool must hold at
	/// least as many objects as the larger group.
	/// </summary>
	private GameObject[] squareMeshPool;
	/// <summary>
	/// Keys are (x, 0, y) with integer coordinates: the rect's y axis is stored in z.
	/// </summary>
	private Dictionary<Vector3, bool> squares;
#endregion // Private Variables
	
	

#region Unity Methods
	private void Start()
	{
	}

	private void Update()
	{
	}
#endregion // Unity Methods



#region Public Properties
	public GameObject GameObject { get { return this.gameObject; } }

	/// <summary>
	/// Swaps both renderers' materials, so materialFactory must already be set.
	/// </summary>
	public bool Gridded
	{
		get
		{
			return this.gridded;
		}
		set
		{
			this.gridded = value;
			if (this.gridded)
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
	


#region Public Methods
	public void Init(Rect area, bool visible, bool gridded, IMaterialFactory materialFactory, IMeshFactory meshFactory, ModelFactory modelFactory, GameObject[] squareMeshPool)
	{
		this.area = area;
		this.materialFactory = materialFactory;
		this.meshFactory = meshFactory;
		this.squareMeshPool = squareMeshPool;
		// Set through the property after materialFactory is assigned, so the setter can pick
		// materials.
		this.Gridded = gridded;

		// Example: area (2,3,4,2) gives x 2..5 and y 3..4, which is 8 keys. Bounds are truncated
		// by the int casts.
		int size = (int)(area.width * area.height);
		this.squares = new Dictionary<Vector3, bool>(size);
		int xMax = (int)area.xMax;
		int yMax = (int)area.yMax;
		for (int x = (int)area.xMin; x < xMax; ++x)
		{
			for (int y = (int)area.yMin; y < yMax; ++y)
			{
				var position = new Vector3(x, 0, y);
				this.squares.Add(position, visible);
			}
		}
		
		this.modelFactory = modelFactory;
	}

	/// <summary>
	/// Note that if you make any changes via SetVisibility, you must call this.
	/// </summary>
	public void Recombine()
	{
		Stopwatch watch = new Stopwatch();
		watch.Start();

		Vector3 gameObjectPosition = transform.position;

		int count = this.squares.Count;
		var visible = new List<Vector3>(count);
		var hidden = new List<Vector3>(count);
		foreach (var square in this.squares)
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

		// Destroys the previous shared mesh before a new one is assigned.
		ReleaseMesh(VisibleMeshFilter);
		if (visibleCount > 0)
		{
			// With every square visible, a single full-area mesh replaces per-square combining.
			if (hiddenCount == 0)
			{
				VisibleMeshFilter.mesh = this.meshFactory.CreateMapRect(this.area);
			}
			else
			{
				// Each visible square borrows a pool object placed at its position minus this
				// object's position. For example, square (3,0,4) on an object at (1,0,1) puts the
				// pool object at (2,0,3). The object's mesh and world matrix feed CombineMeshes.
				var combiners = new CombineInstance[visibleCount];
				for (int i = 0; i < visibleCount; ++i)
				{
					var position = visible[i];
					var squareMesh = this.squareMeshPool[i];
					squareMesh.transform.position = position - gameObjectPosition;
					var meshFilter = squareMesh.GetComponent<MeshFilter>();
					combiners[i].mesh = meshFilter.sharedMesh;
					combiners[i].transform = squareMesh.transform.localToWorldMatrix;
				}
				VisibleMeshFilter.mesh = new Mesh();
				VisibleMeshFilter.mesh.CombineMeshes(combiners);
			}
		}
		else
		{
			VisibleMeshFilter.mesh = null;
		}

		ReleaseMesh(HiddenMeshFilter);
		if (hiddenCount > 0)
		{
			if (visibleCount == 0)
			{
				HiddenMeshFilter.mesh = meshFactory.CreateMapRect(this.area);
			}
			else
			{
				// Reuses the pool from index 0. The visible mesh has already been combined by this
				// point, so moving the objects again does not alter it.
				var combiners = new CombineInstance[hiddenCount];
				for (int i = 0; i < hiddenCount; ++i)
				{
					var position = hidden[i];
					var squareMesh = this.squareMeshPool[i];
					squareMesh.transform.position = position - gameObjectPosition;
					var meshFilter = squareMesh.GetComponent<MeshFilter>();
					combiners[i].mesh = meshFilter.sharedMesh;
					combiners[i].transform = squareMesh.transform.localToWorldMatrix;
				}
				HiddenMeshFilter.mesh = new Mesh();
				HiddenMeshFilter.mesh.CombineMeshes(combiners);
			}
		}
		else
		{
			HiddenMeshFilter.mesh = null;
		}

		watch.Stop();
		SafeDebug.Log(
			"MapCombiningRectBehaviour.Combine() took " + watch.ElapsedMilliseconds + "ms for " + count + " squares.");
	}
	/// <summary>
	/// Changes only the flag; call Recombine to redraw. Keys must match exactly. A position outside
	/// the rect is logged as an error and ignored.
	/// </summary>
	public void SetVisibility(Vector3 position, bool visible)
	{
		bool dummy;
		if (this.squares.TryGetValue(position, out dummy))
		{
			this.squares[position] = visible;
		}
		else
		{
			SafeDebug.LogError("Combining rect was assigned visibiliy for " + position + " but it did not contain that one.");
		}
	}
	/// <summary>
	/// Builds one full-area mesh for the chosen side and clears the other. The keys are copied
	/// first because writing values while enumerating Keys would throw.
	/// </summary>
	public void SetVisibilityAll(bool visible)
	{
		var mesh = this.meshFactory.CreateMapRect(this.area);

		if (visible)
		{
			HiddenMeshFilter.mesh = null;
			VisibleMeshFilter.mesh = mesh;
		}
		else
		{
			HiddenMeshFilter.mesh = mesh;
			VisibleMeshFilter.mesh = null;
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
	/// Destroys the mesh currently held by the filter, if any.
	/// </summary>
	private void ReleaseMesh(MeshFilter filter)
	{
		if (filter.sharedMesh != null)
		{
			Destroy(filter.sharedMesh);
		}
	}
}
