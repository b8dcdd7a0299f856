/*
 * Extends the text row with a tinted background image, loaded through a second SpriteLoader from
 * the thumbnail URL with "background" appended. Its Unity message handlers pass visibility and
 * enable changes to that loader before calling the base handlers. OnPressed is overridden with an
 * empty body, so plain presses are not forwarded.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZalraDor {
	/// <summary>Item in a ThumbnailList that shows a name too.</summary>
	public class ThumbnailListItemWithTextAndBackgroundBehaviour : ThumbnailListItemWithTextBehaviour {
		#region Members
		public Image BackgroundImage;
		bool loading = false;
		string path;
		SpriteLoader spriteLoader;
		#endregion

		#region Unity lifecycle
		private void Start() {
		}

		void Update() {
		}
		#endregion

		#region Public methods
		public override void Init(IGUIUtils guiUtils, IInputWrapper inputWrapper, IThumbnailedItem item, IThumbnailListEventHandler listEventHandler, ISpriteCache spriteCache) {
			base.Init(guiUtils, inputWrapper, item, listEventHandler, spriteCache);
			ItemNameText.text = item.Name;
			// The colour is applied at once, before any background sprite is loaded.
			BackgroundImage.color = item.Colour;
			item.GetThumbnailLoadUrlAsync(eThumbnailSize.Medium256, path => {
				// The background loader exists only after this callback runs, which is why every
				// lifecycle handler checks it for null.
				spriteLoader = new SpriteLoader(this, BackgroundImage, path + "background", spriteCache, c => {
					StartCoroutine(c);
				});
			}, error => {
				SafeDebug.LogError("An error occurred when getting the path for the thumbnail of " + item.Name + ". " + error);
			});
		}

		void OnBecameInvisible() {
			if (spriteLoader != null) {
				spriteLoader.OnBecameInvisible();
			}
			base.OnBecameInvisible();
		}

		void OnBecameVisible() {
			if (spriteLoader != null) {
				spriteLoader.OnBecameVisible(BackgroundImage);
			}
			base.OnBecameVisible();
		}

		void OnDisable() {
			if (spriteLoader != null) {
				spriteLoader.OnDisable();
			}
			base.OnDisable();
		}

		void OnEnable() {
			if (spriteLoader != null) {
				spriteLoader.OnEnable(BackgroundImage);
			}
			base.OnEnable();
		}

		public override void OnPressed() {
		}
		#endregion

	}
}
