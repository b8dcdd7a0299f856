using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ZalraDor
{
	/// <summary>
	/// Puts the sprite at a path into an Image while its owner is enabled and visible: it asks the sprite cache
	/// each frame until the sprite is there, and lets go of it when the owner is hidden.
	/// </summary>
	public class SpriteLoader
	{
		#region Members
		Image image;
		int loadNumber = 0;
		bool loading = false;
		MonoBehaviour owner;
		string path;
		ISpriteCache spriteCache;
		Action<IEnumerator> startCoroutine;
		#endregion

		#region Constructor
		public SpriteLoader(MonoBehaviour owner, Image image, string path, ISpriteCache spriteCache, Action<IEnumerator> startCoroutine)
		{
			this.owner = owner;
			this.path = path;
			this.spriteCache = spriteCache;
			this.startCoroutine = startCoroutine;
			Start(image);
		}
		#endregion

		#region Public methods
		public void OnBecameInvisible()
		{
			Stop();
			if (image != null)
			{
				image.sprite = null;
			}
		}

		public void OnBecameVisible(Image image)
		{
			Start(image);
		}

		public void OnDisable()
		{
			Stop();
		}

		public void OnEnable(Image image)
		{
			Start(image);
		}

		public void Start(Image image)
		{
			this.image = image;
			if (!loading && owner.isActiveAndEnabled)
			{
				loading = true;
				++loadNumber;
				startCoroutine(LoadCo(loadNumber));
			}
		}
		#endregion

		#region Private methods
		IEnumerator LoadCo(int number)
		{
			while (loading && number == loadNumber)
			{
				Sprite sprite;
				if (spriteCache.TryGetSprite(path, out sprite))
				{
					SafeDebug.Log("SpriteLoader loaded " + path);
					image.sprite = sprite;
					loading = false;
					yield break;
				}
				yield return null;
			}
		}

		void Stop()
		{
			loading = false;
			++loadNumber;
		}
		#endregion
	}
}
