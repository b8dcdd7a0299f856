using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using UnityEngine;

namespace ZalraDor
{
	/// <summary>
	/// Manages a list of thumbnailed items of a single kind.
	/// </summary>
	public class ThumbnailedItemCollection<T> : IThumbnailedItemCollection<T>, IThumbnailedItemCollection
		where T : IThumbnailedItem
	{
		#region Fields
		
		/// <summary>
		/// The application.
		/// </summary>
		protected IApplicationWrapper application;
		/// <summary>
		/// The items.
		/// </summary>
		protected List<T> items;
		/// <summary>
		/// The json helper.
		/// </summary>
		protected IJSONHelper jsonHelper;
		/// <summary>
		/// The <see cref="IMainThreadTasksQueue"/>.
		/// </summary>
		protected IMainThreadTasksQueue mainThreadQueue;
		/// <summary>
		/// The storage.
		/// </summary>
		protected IStorage storage;

		/// <summary>
		/// The subfolders.
		/// </summary>
		protected List<IThumbnailedItemCollection<T>> folders = new List<IThumbnailedItemCollection<T>>();

        #endregion

        #region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ZalraDor.ThumbnailedItemCollection{T}"/> class.
		/// </summary>
		/// <param name="itemCapacity">Item capacity.</param>
		/// <param name="application">Application.</param>
		/// <param name="jsonHelper">Helper class providing methods to simplify the task of generating the object.</param>
		/// <param name="mainThreadQueue">Ref to main thread queue.</param>
		/// <param name="storage">Storage.</param>
		public ThumbnailedItemCollection(
			int itemCapacity,
			IApplicationWrapper application,
			IJSONHelper jsonHelper,
			IMainThreadTasksQueue mainThreadQueue,
			IStorage storage
		)
		{
			this.application = application;
			// The capacity only presizes the list, and items beyond it still fit.
			this.items = new List<T>(itemCapacity);
			this.jsonHelper = jsonHelper;
			this.mainThreadQueue = mainThreadQueue;
			this.storage = storage;
        }

        #endregion

        #region Public events, properties and methods

        /// <summary>
        /// Occurs when changed.
        /// </summary>
        public event Action ChangedEvent;

		/// <summary>
		/// Called once just after the contructor, like awake, so you can override to do some asynchronous loading.
		/// </summary>
		public virtual void InitAsync() {}

		/// <summary>
		/// Gets the count of subfolders.
		/// </summary>
		/// <value>The subfolder count.</value>
		public int FolderCount
		{
			get
			{
				return this.folders.Count;
			}
		}

		/// <summary>
		/// Gets the count of items.
		/// </summary>
		/// <value>The count.</value>
		public virtual int ItemCount
		{
			get
			{
				return this.items.Count;
			}
		}

		/// <summary>
		/// Has no null or duplicate check, and raises Changed.
		/// </summary>
		public void AddFolder(IThumbnailedItemCollection<T> collection) { this.folders.Add(collection); this.Changed(); }

		/// <summary>
		/// An index out of range, or a null folder stored at it, gives null and false.
		/// </summary>
		public bool TryGetFolder(int index, out IThumbnailedItemCollection<T> collection) { collection = (index >= 0 && index < folders.Count) ? folders[index] : null; return collection != null; }

		/// <summary>
		/// Adds the item.
		/// </summary>
		/// <param name="item">Item.</param>
		public virtual void AddItem(T item)
		{
			// Duplicates by AssetID are kept, and a lookup by ID finds the first one.
			this.items.Add(item);
			this.Changed();
		}

		/// <summary>
		/// Calls the event <see cref="ChangedEvent"/> through the main thread transaction queue.
		/// </summary>
		public void Changed()
		{
			SafeDebug.Log(SafeDebug.eRichTextColour.normal, "ThumbnailedItemCollection.Changed()");
			// Subscribers are tested now but called from the task handed to mainThreadQueue, not
			// within this call.
			if (this.ChangedEvent != null)
			{
				SafeDebug.Log(SafeDebug.eRichTextColour.orange, "ThumbnailedItemCollection.Changed() queueing event.");
				this.mainThreadQueue.Enqueue(() =>
				{
					SafeDebug.Log(SafeDebug.eRichTextColour.orange, "ThumbnailedItemCollection.Changed() calling queued event.");
					ChangedEvent();
				}
				);
			}
			else
			{
				SafeDebug.Log(SafeDebug.eRichTextColour.normal, "No subscribers to event.");
			}
		}

		/// <summary>
		/// Serializes the list of JSONable items to a JSON string when the collection is not empty.
		/// </summary>
		/// <param name="onSucceeded">On succeeded.</param>
		/// <param name="onFailed">On failed.</param>
		public void SaveAsyncOT(System.Action onSucceeded, System.Action<string> onFailed)
		{
			if (items.Count > 0)
			{
				List<object> jsonableItems = new List<object>(items.Count);
				foreach (IThumbnailedItem item in items)
				{
				}
				string jsonString = Json.Serialize(jsonableItems);
			}
		}

		/// <summary>
		/// Creates the save path from the persistent data path and the kind name of the first item.
		/// </summary>
		/// <returns>The path.</returns>
		private string SavePath()
		{
			if (items.Count > 0)
			{
				// Named after the first item only. A data path "P" and KindName "Map" give
				// "P/Map.json"; an empty collection gives null.
				string path = application.PersistentDataPath + "/" + items[0].KindName + ".json";
				return path;
			}
			return null;
		}

		public void Sort()
		{
		}

		/// <summary>
		/// Gets the item with the matching <paramref name="assetID"/>, or returns false.
		/// </summary>
		public virtual bool TryGetItem(Guid assetID, out T item)
		{
			// The first match wins, and a miss leaves item as default(T).
			int index = this.items.FindIndex(listItem => listItem.AssetID == assetID);
			if (index >= 0)
			{
				item = this.items[index];
				return true;
			}
			item = default(T);
			return false;
		}

		/// <summary>
		/// Gets the item at <paramref name="index" />, or returns false.
		/// </summary>
		public virtual bool TryGetItem(int index, out IThumbnailedItem item)
		{
			// A negative or past-the-end index gives false and a null item.
			if (index >= 0 && index < items.Count)
			{
				item = (IThumbnailedItem)this.items[index];
				return true;
			}
			item = default(IThumbnailedItem);
			return false;
		}

        #endregion
    }
}
