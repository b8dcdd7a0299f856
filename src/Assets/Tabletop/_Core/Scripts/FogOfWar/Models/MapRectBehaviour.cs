/*
 * Map rect model that reports Gridded by comparing its renderer's shared material with the
 * factory's gridded square materials. The Gridded setter does nothing, and Visible only stores a
 * flag. Init must supply the materials before Gridded is read.
 */
using UnityEngine;
using ZalraDor;

public class MapRectBehaviour : GameObjectWrapperBehaviour, IMapRect
{
#region Private Variables
	private IMaterialFactory materials;
	private bool visible;
#endregion // Private Variables

#region Unity Methods
	private void Start() { } //required to make the bool work

	private void Update() { } //required to make the bool work
#endregion // Unity Methods

#region Public Properties
	public bool Gridded
	{
		get
		{
			Material material = base.gameObject.renderer.sharedMaterial;
			return material == this.materials.MapSquareHiddenWithGridMaterial || material == this.materials.MapSquareVisibleWithGridMaterial;
		}
		set
		{
		}
	}

	public bool Visible
	{
		get
		{
			return this.visible;
		}
		set
		{
			this.visible = value;
		}
	}
#endregion // Public Properties

#region Public Methods
	/// <summary>
	/// Must be called before Gridded is read.
	/// </summary>
	public void Init(IMaterialFactory materials)
	{
		this.materials = materials;
	}
#endregion // Public Methods
}
