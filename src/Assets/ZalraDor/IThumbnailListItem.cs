/*
 * Contract for a thumbnail list entry: it is set up with its helpers, identified by asset ID, and
 * told of plain and alternate presses.
 */
using System;
using UnityEngine;

namespace ZalraDor
{
	public interface IThumbnailListItem
	{
		Guid AssetID { get; }

		void Init(IGUIUtils guiUtils, IInputWrapper inputWrapper, IThumbnailedItem item, IThumbnailListEventHandler listEventHandler, ISpriteCache spriteCache);
		void OnAlternatePressed(Vector2 inputPosition);
		void OnPressed();
	}
}
