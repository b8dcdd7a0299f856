using System.Collections.Generic;
using UnityEngine;

namespace ZalraDor
{
	/// <summary>
	/// Sprites of the thumbnails in the lists, loaded from storage and kept for as long as the scene lasts.
	/// TryGetSprite() answers a sprite already loaded; otherwise it begins loading it and answers false until it is.
	/// </summary>
	public class SpriteCacheBehaviour : MonoBehaviour, ISpriteCache {
		private static readonly Vector2 Pivot = new Vector2(0.5f, 0.5f);

		private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
		private HashSet<string> loading = new HashSet<string>();
		private HashSet<string> failed = new HashSet<string>();
		private IStorage storage;

		public void Init(IStorage storage) {
			this.storage = storage;
		}

		public bool TryGetSprite(string path, out Sprite sprite) {
			if (sprites.TryGetValue(path, out sprite)) {
				return true;
			}
			if (storage != null && !loading.Contains(path) && !failed.Contains(path)) {
				loading.Add(path);
				storage.LoadTextureFromFileAsync(path, TextureWrapMode.Clamp, texture => {
					loading.Remove(path);
					sprites[path] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Pivot);
				}, error => {
					loading.Remove(path);
					failed.Add(path);
					SafeDebug.Log("SpriteCacheBehaviour could not load " + path + ": " + error);
				});
			}
			// The storage may have loaded it already.
			return sprites.TryGetValue(path, out sprite);
		}
	}
}
