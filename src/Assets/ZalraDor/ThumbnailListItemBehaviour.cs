/*
 * One row of a thumbnail list: it stores the item's AssetID, forwards presses to the list's event
 * handler and loads the thumbnail sprite into a child Image through a SpriteLoader. Init asks the
 * item for the thumbnail URL asynchronously. The URL callback, OnEnable and OnBecameVisible all
 * request image setup, and the settingUpImageLoading flag merges these into one pending coroutine
 * that runs a frame later. The first setup builds the SpriteLoader; later ones restart it with the
 * image, and invisibility and disabling are passed on to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ZalraDor
{
	public class ThumbnailListItemBehaviour : EnabledCoroutineMonoBehaviour, IThumbnailListItem {
		#region Members
		public Image ItemImage;
		public Guid AssetID { get; private set; }
		public PointerAlternateListener ThePointerAlternateListener;
		bool thumbnailLoaded = false;
		bool thumbnailLoading = false;
		string thumbnailLoadUrl = null;
		bool inited = false;
		IThumbnailListEventHandler listEventHandler;
		bool settingUpImageLoading = false;
		ISpriteCache spriteCache;
		SpriteLoader spriteLoader;
		#endregion

		#region Unity lifecycle
		private void Start() {
			SafeDebug.Log("ThumbnailListItemBehaviour.Start()");
		}

		void Update() {
		}

		/// <summary>
		/// Waits exactly one frame, then runs postAction.
		/// </summary>
		private System.Collections.IEnumerator DoAfterDelayCo(System.Action postAction) {
			yield return null;
			postAction();
		}

		/// <summary>
		/// Drops the sprite and marks the thumbnail unloaded while off screen; OnBecameVisible
		/// schedules setup again.
		/// </summary>
		protected void OnBecameInvisible() {
			if(ItemImage != null)
				ItemImage.sprite = null;
			thumbnailLoaded = false;
			if (spriteLoader != null) {
				spriteLoader.OnBecameInvisible();
			}
		}

		protected void OnBecameVisible() {
			StartSettingUpImageLoadingAfterDelay();
		}

		protected void OnDisable() {
			if (spriteLoader != null) {
				spriteLoader.OnDisable();
			}
		}

		protected void OnEnable() {
			base.OnEnable();
			StartSettingUpImageLoadingAfterDelay();
		}
		#endregion

		#region Public methods
		public virtual void Init(IGUIUtils guiUtils, IInputWrapper inputWrapper, IThumbnailedItem item, IThumbnailListEventHandler listEventHandler, ISpriteCache spriteCache) {
			ThePointerAlternateListener.Init(guiUtils, inputWrapper, OnAlternatePressed);
			AssetID = item.AssetID;
			this.listEventHandler = listEventHandler;
			this.spriteCache = spriteCache;
			SafeDebug.Log("ThumbnailListItemBehaviour.Init() about to get thumbnail load url.");
			// The URL arrives through a callback, possibly after OnEnable already ran setup with a
			// null URL, so setup is requested again here.
			item.GetThumbnailLoadUrlAsync(eThumbnailSize.Medium256, path => {
				SafeDebug.Log("ThumbnailListItemBehaviour.Init() got thumbnail load url.");
				thumbnailLoadUrl = path;
				StartSettingUpImageLoadingAfterDelay();
			}, error => {
				SafeDebug.LogError("An error occurred when getting the path for the thumbnail of " + item.Name + ". " + error);
			});
		}

		public virtual void OnAlternatePressed(Vector2 inputPosition) {
			if (listEventHandler != null)
			{
				listEventHandler.OnListItemAlternatePressed(AssetID, inputPosition);
			}
		}

		public virtual void OnPressed() {
			if (listEventHandler != null)
			{
				listEventHandler.OnListItemPressed(AssetID);
			}
		}
		#endregion

		#region Private methods
		private bool SetItemImageField() {
			SafeDebug.Log("ThumbnailListItemBehaviour.SetItemImageField()");
			// Takes the first Image found on this object or its children, which replaces whatever
			// ItemImage held before.
			var shotThumbnailImage = GetComponentInChildren<UnityEngine.UI.Image>();
			if (shotThumbnailImage != null) {
				SafeDebug.Log("ThumbnailListItemBehaviour.SetItemImageField() component found.");
				ItemImage = shotThumbnailImage;
				return true;
			}
			SafeDebug.Log("ThumbnailListItemBehaviour.SetItemImageField() component missing.");
			return false;
		}

		void SetUpImageLoading() {
			SafeDebug.Log("ThumbnailListItemBehaviour.SetUpImageLoading()");
			if (SetItemImageField()) {
				SafeDebug.Log("ThumbnailListItemBehaviour.SetUpImageLoading() set ItemImage succeeded.");
				if (thumbnailLoadUrl != null) {
					SafeDebug.Log("ThumbnailListItemBehaviour.SetUpImageLoading() load url is good.");
					// The first successful setup with a sprite cache builds the loader and gives
					// it a callback that runs its coroutines on this behaviour; later setups
					// restart the existing loader with ItemImage.
					if (spriteLoader == null && spriteCache != null) {
						SafeDebug.Log("ThumbnailListItemBehaviour.SetUpImageLoading() setting up spriteLoader.");
						spriteLoader = new SpriteLoader(this, ItemImage, thumbnailLoadUrl, spriteCache, c => {
							StartCoroutine(c);
						});
					} else {
						SafeDebug.Log("ThumbnailListItemBehaviour.SetUpImageLoading() using existing spriteLoader.");
						spriteLoader.Start(ItemImage);
					}
				}
				else {
					SafeDebug.Log("ThumbnailListItemBehaviour.SetUpImageLoading() load url was null.");
				}
			} else {
				SafeDebug.Log("ThumbnailListItemBehaviour.SetUpImageLoading() set ItemImage failed.");
			}
			// Cleared on every path, so a later URL, enable or visibility event can schedule setup
			// again.
			settingUpImageLoading = false;
		}

		void StartSettingUpImageLoadingAfterDelay() {
			SafeDebug.Log("ThumbnailListItemBehaviour.StartSettingUpImageLoadingAfterDelay() already in progress: " + settingUpImageLoading);
			// Requests made while one is pending are dropped; the pending run reads the URL and
			// image as they are when it runs.
			if (!settingUpImageLoading) {
				settingUpImageLoading = true;
				StartCoroutineIfAndWhenEnabled(DoAfterDelayCo(SetUpImageLoading));
			}
		}

		private IEnumerator WaitForItemImageThenCo(System.Action postAction) {
			SafeDebug.Log("ThumbnailListItemBehaviour.WaitForItemImageThenCo()");
			while (ItemImage == null) {
				yield return null;
			}
			SafeDebug.Log("ThumbnailListItemBehaviour.WaitForItemImageThenCo() finished, about to run post action");
			postAction();
		}
		#endregion
	}
}
