/*
 * Mirrors an item collection as UI children of a parent transform, making one copy of a hidden
 * template per item. The constructor subscribes to the collection's ChangedEvent and builds the
 * list. Every change rebuilds it completely through Refresh, which clears all children except the
 * template and then repopulates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace ZalraDor
{
	public class ThumbnailList {
		#region Members
		GameObject itemTemplate;
		IThumbnailListEventHandler listEventHandler;
		Transform listParent;
		IGUIUtils guiUtils;
		IThumbnailedItemCollection collection;
		IInputWrapper inputWrapper;
		ISpriteCache spriteCache;
		#endregion

		#region Construction
		public ThumbnailList(
			IThumbnailedItemCollection collection,
			IGUIUtils guiUtils,
			IInputWrapper inputWrapper,
			GameObject itemTemplate,
			IThumbnailListEventHandler listEventHandler,
			Transform listParent,
			ISpriteCache spriteCache)
		{
			this.collection = collection;
			this.guiUtils = guiUtils;
			this.inputWrapper = inputWrapper;
			this.itemTemplate = itemTemplate;
			this.listEventHandler = listEventHandler;
			this.listParent = listParent;
			this.spriteCache = spriteCache;
			collection.ChangedEvent += OnChanged;
			// The template itself stays hidden in the parent; only the copies made in Populate are
			// activated.
			itemTemplate.SetActive(false);
			Refresh();
		}
		#endregion

		#region Public methods
		/// <summary>Removes all the children.</summary>
		public void Clear() {
			// Children are collected first and destroyed afterwards so the index loop over
			// listParent is not disturbed. SetParent(null) detaches each one at once because
			// Destroy only takes effect at the end of the frame, so Populate in the same Refresh
			// sees a parent holding only the template.
			Queue<Transform> childrenToDestroy = new Queue<Transform>();

			int childItemsCount = listParent.childCount;
			SafeDebug.Log("ThumbnailList.Clear() with childItemsCount: " + childItemsCount);
			for (int i = 0; i < childItemsCount; i++) {
				Transform child = listParent.GetChild(i);
				GameObject childGameObject = child.gameObject;
				if (childGameObject != itemTemplate) {
					childrenToDestroy.Enqueue(child);
				}
			}
			SafeDebug.Log("ThumbnailList.Clear() deleting " + childrenToDestroy.Count + ".");
			while (childrenToDestroy.Count > 0) {
				Transform child = childrenToDestroy.Dequeue();
				child.SetParent(null);
				UnityEngine.Object.Destroy(child.gameObject);
			}
			SafeDebug.Log("ThumbnailList.Clear() finished deleting all.");
		}

		/// <summary>Responds to a collection that has changed.</summary>
		public void OnChanged() {
			SafeDebug.Log(SafeDebug.eRichTextColour.orange, "ThumbnailList.OnChanged()");
			Refresh();
		}

		/// <summary>Creates a new child for each item in the collection.</summary>
		public void Populate() {
			int itemsCount = collection.ItemCount;
			for (int i = 0; i < itemsCount; i++) {
				IThumbnailedItem item;
				// An index where TryGetItem fails is skipped, so the list can hold fewer children
				// than ItemCount.
				if (collection.TryGetItem(i, out item)) {
					GameObject newChild = UnityEngine.Object.Instantiate(itemTemplate) as GameObject;
					if (newChild != null) {
						newChild.transform.SetParent(listParent);
						// SetParent keeps the world transform by default, which can change the
						// local scale, so it is reset to 1.
						newChild.transform.localScale = new Vector3(1f, 1f, 1f);
						newChild.SetActive(true);
						ThumbnailListItemBehaviour behaviour = newChild.GetComponent<ThumbnailListItemBehaviour>();
						if (behaviour != null) {
							behaviour.Init(guiUtils, inputWrapper, item, listEventHandler, spriteCache);
						}
					}
				}
			}
		}

		public void Refresh() {
			Clear();
			Populate();
		}
		#endregion
	}
}
