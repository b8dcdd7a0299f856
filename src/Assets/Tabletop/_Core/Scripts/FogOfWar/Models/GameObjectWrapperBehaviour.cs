using UnityEngine;
using ZalraDor;

/// <summary>
/// A behaviour that stands for its game object: its position in the world, and the parent of the transforms added to it.
/// </summary>
public class GameObjectWrapperBehaviour : MonoBehaviour, IGameObjectWrapper, IHasGameObjectWrapper
{
#region Public Properties
	public GameObject GameObject
	{
		get
		{
			return base.gameObject;
		}
	}

	public Vector3 Position
	{
		get
		{
			return base.transform.position;
		}
		set
		{
			base.transform.position = value;
		}
	}
#endregion // Public Properties

#region Public Methods
	public void AddChild(Transform childTransform)
	{
		childTransform.parent = base.transform;
	}
#endregion // Public Methods
}
