/*
 * Sets the map texture asynchronously, with no completion callback.
 */
using UnityEngine;

public interface ITabletopSetter
{
	#region Methods
	void SetMapTextureAsync(Texture2D mapTexture);
	#endregion
}
