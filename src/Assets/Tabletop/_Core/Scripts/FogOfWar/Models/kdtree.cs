/*
 * A MonoBehaviour whose Start and Update bodies are empty.
 */
using UnityEngine;

public class kdtree : MonoBehaviour
{
#region Unity Methods
	private void Start()
	{
	}

	private void Update()
	{
	}
#endregion // Unity Methods
}
