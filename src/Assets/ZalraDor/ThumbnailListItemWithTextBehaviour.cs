/*
 * Adds a name label to the thumbnail row. After the base Init, it shows the item name
 * URL-unescaped and wires a second alternate-press listener, on the name, to the same
 * OnAlternatePressed handler as the thumbnail.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ZalraDor
{
	/// <summary>Item in a ThumbnailList that shows a name too.</summary>
	public class ThumbnailListItemWithTextBehaviour : ThumbnailListItemBehaviour {
		#region Members
		public Text ItemNameText;
		#endregion

		#region Unity lifecycle
		private void Start() {
			SafeDebug.Log("ThumbnailListItemWithTextBehaviour.Start()");
		}

		void Update() {
		}
		#endregion

		#region Public methods
		public override void Init(IGUIUtils guiUtils, IInputWrapper inputWrapper, IThumbnailedItem item, IThumbnailListEventHandler listEventHandler, ISpriteCache spriteCache) {
			base.Init(guiUtils, inputWrapper, item, listEventHandler, spriteCache);
			// Percent sequences are decoded, so a name stored as a%20b displays as "a b".
			ItemNameText.text = Uri.UnescapeDataString(item.Name);
			NamePointerAlternateListener.Init(guiUtils, inputWrapper, OnAlternatePressed);
		}

		public PointerAlternateListener NamePointerAlternateListener;
		#endregion
	}
}
