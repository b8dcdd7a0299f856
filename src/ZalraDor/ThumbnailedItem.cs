using System;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;

using StorageIO = System.IO.File;

namespace ZalraDor
{
	/// <summary>
	/// Generic aspects for a 'thumbnailed item' also known as 'thumbnailed classes' or more accurately 
	/// 'thumbnailed storable data.'
	/// Provides serialization methods that can be extended by deriving classes.
	/// </summary>
	public abstract class ThumbnailedItem : IThumbnailedItem
	{
		/// <summary>
		/// The asset identifier.
		/// </summary>
		protected const string kAssetID = "assetid";
		/// <summary>
		/// The colour.
		/// </summary>
		protected const string kColour = "colour";
		/// <summary>
		/// The name.
		/// </summary>
		protected const string kName = "name";
		/// <summary>
		/// The application.
		/// </summary>
		protected IApplicationWrapper applicationWrapper;
		/// <summary>
		/// The json helper.
		/// </summary>
		protected IJSONHelper jsonHelper;
		/// <summary>
		/// The storage.
		/// </summary>
		protected IStorage storage;

		/// <summary>
		/// Returns a thumbnail url string for the requested size.
		/// </summary>
		/// <param name="size">Size.</param>
		/// <param name="onSucceeded">On succeeded.</param>
		/// <param name="onFailed">On failed.</param>
		public abstract void GetThumbnailLoadUrlAsync(eThumbnailSize size, System.Action<string> onSucceeded, System.Action<string> onFailed);

		/// <summary>
		/// Initializes a new instance of the <see cref="ThumbnailedItem"/> class.
		/// Sets the <see cref="ThumbnailedItem.KindName"/> to the specified <paramref name="kindName"/>.
		/// Applies default initializations to the other properties.
		/// </summary>
		/// <param name='kindName'>Represents the name of the derived class of <see cref="ThumbnailedItem"/> 
		/// that has invoked this constructor.
		/// </param>
		/// <param name="applicationWrapper"></param>
		/// <param name="jsonHelper"></param>
		/// <param name="storage">Storage.</param>
		public ThumbnailedItem(
			string kindName,
			IApplicationWrapper applicationWrapper,
			IJSONHelper jsonHelper,
			IStorage storage
		)
			: this(kindName, Guid.Empty, UnityEngine.Color.white, string.Empty, applicationWrapper, jsonHelper, storage)
		{
			//No explicit initialization to do beyond what has already been done.
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ThumbnailedItem"/> class.
		/// </summary>
		/// <param name='kindName'>Represents the name of the derived class of <see cref="ThumbnailedItem"/> 
		/// that has invoked this constructor.
		/// </param>
		/// <param name="assetID">The asset identifier.</param>
		/// <param name="colour">The colour.</param>
		/// <param name="name">The name.</param>
		/// <param name="applicationWrapper"></param>
		/// <param name="jsonHelper"></param>
		/// <param name="storage">Storage.</param>
		public ThumbnailedItem(string kindName, 
							   Guid assetID, 
							   UnityEngine.Color colour, 
							   string name,
							   IApplicationWrapper applicationWrapper,
							   IJSONHelper jsonHelper,
							   IStorage storage
			)
		{
				this.applicationWrapper = applicationWrapper;
			this.AssetID = assetID;
			this.Colour = colour;
				this.jsonHelper = jsonHelper;
			this.KindName = kindName;
			// Name and Path are virtual, so a derived override runs here before the derived
			// constructor body. Overrides must cope with their own fields still being unset.
			this.Name = name;
			// Every item starts with its own empty list, never null.
			this.Path = new List<string>();
			this.storage = storage;
		}

		/// <summary>
		/// Gets the asset identifier.
		/// </summary>
		/// <value>The asset identifier.</value>
		public Guid AssetID
		{
			get;
			protected set;
		}

		/// <summary>
		/// Gets the colour.
		/// </summary>
		/// <value>The colour.</value>
		public UnityEngine.Color Colour
		{
			get;
			protected set;
		}

		/// <summary>
		/// Gets the name of the kind.
		/// </summary>
		/// <value>The name of the kind.</value>
		public string KindName
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name of this instance.</value>
		public virtual string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the list of <see cref="string"/> representing the path.
		/// </summary>
		public virtual List<string> Path
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the save file path for my json data.
		/// </summary>
		/// <returns>The json data save path.</returns>
		public string GetBigJsonDataSavePath()
		{
            // Gives {PersistentDataPath}/{KindName}/data/{AssetID}data.json with no separator
            // before "data". For example "/p", "Kind" and a Guid g give
            // "/p/Kind/data/{g}data.json". DeleteFilesAsync finds the file only through this same
            // method.
            string path = this.applicationWrapper.PersistentDataPath
							+ "/"
			                + this.KindName
							+ "/data/"
							+ this.AssetID.ToString()
				 			+ "data"
							+ ".json";
			return path;
		}

		/// <summary>
		/// Returns a thumbnail url string for the requested size.
		/// Assumes the thumbnail is never going to be visible by the end user or stored
		/// in the users offline data cache.
		/// This is used for thumbnails that are distributed with the app itself, for example stock
		/// assets.
		/// </summary>
		/// <param name="onSucceeded">On succeeded.</param>
		/// <param name="onFailed">On failed.</param>
		/// <param name="size">Size.</param>
		protected void GetThumbnailIncludedLoadUrlAsync(eThumbnailSize size, System.Action<string> onSucceeded, System.Action<string> onFailed)
		{
			string url = null;
			// Relative, with no persistent-data prefix and no extension. It otherwise mirrors
			// GetThumbnailSavePath: if (int)size is N, the result is
			// "{KindName}/thumbnails/N/{AssetID}thumbN".
			url = this.KindName
				+ "/"
				+ "thumbnails"
				+ "/"
				+ ((int)size).ToString()
				+ "/"
				+ this.AssetID.ToString()
				+ "thumb"
				+ ((int)size).ToString();

			// onSucceeded runs synchronously on the calling thread, and onFailed is never called
			// here.
			onSucceeded(url);
		}

		/// <summary>
		/// Returns a thumbnail url string for the requested size.
		/// Assumes the thumbnail is visible by the end user or stored
		/// in the users offline data cache.
		/// This is used for thumbnails that are downloaded to the users device.
		/// </summary>
		/// <param name="onSucceeded">On succeeded.</param>
		/// <param name="onFailed">On failed.</param>
		/// <param name="size">Size.</param>
		protected void GetThumbnailUserLoadUrlAsync(eThumbnailSize size, System.Action<string> onSucceeded, System.Action<string> onFailed)
		{
			string savePath = this.GetThumbnailSavePath(size);
			// The load URL is resolved from the same path the thumbnail is saved under, so the two
			// layouts must stay identical.
			storage.GetTextureLoadUrlAsync(savePath, onSucceeded, onFailed);
		}

		/// <summary>
		/// Gets the save file path for the <paramref name="size"/> of thumbnail.
		/// </summary>
		/// <returns>The thumbnail save path.</returns>
		/// <param name="size">Size.</param>
		public string GetThumbnailSavePath(eThumbnailSize size)
		{
			// Size appears twice, as folder and filename suffix. For example "/p", "Kind", size N
			// and Guid g give "/p/Kind/thumbnails/N/{g}thumbN.jpg".
			string path = this.applicationWrapper.PersistentDataPath
							+ "/"
							+ this.KindName
							+ "/"
							+ "thumbnails"
							+ "/"
							+ ((int)size).ToString()//Thumbnail size
							+ "/"
							+ this.AssetID.ToString()
							+ "thumb"
							+ ((int)size).ToString()//Thumbnail size
							+ ".jpg"
							;
			return path;
		}

		public void SaveAsync(System.Action onSucceeded, System.Action<string> onFailed) 
		{
		}

		/// <summary>
		/// Saves asynchronously to path defined by: {persistentDataPath}/{KindName}/data/{AssetID}data.json
		/// </summary>
		/// <returns>The json data async.</returns>
		/// <param name="jsonable">Jsonable.</param>
		/// <param name="onSucceeded">On succeeded.</param>
		/// <param name="onFailed">On failed.</param>
		public void SaveBigJsonDataAsync(
			object jsonable,
			System.Action onSucceeded, 
			System.Action<string> onFailed)
		{
			// The path is computed on the calling thread before queuing, so it reflects KindName
			// and AssetID at call time.
			string savePath = this.GetBigJsonDataSavePath();

			SafeDebug.Log("SaveBigJsonDataAsync()");

			System.Threading.ThreadPool.QueueUserWorkItem(
				(object stateNotUsed) => 
				{
					// Serialization runs on a thread-pool thread, so jsonable must hold only plain
					// data and must not be changed by the caller until it has been serialized.
					// Both callbacks then run on whatever thread IStorage uses.
					string jsonString = MiniJSON.Json.Serialize(jsonable); //Just format the json, don't use this thread to save it.

					storage.SaveTextAsync(jsonString, savePath, onSucceeded, onFailed);
				}
			);
		}
	}
}
