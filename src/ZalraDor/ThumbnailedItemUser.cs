using System;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;

using StorageIO = System.IO.File;

namespace ZalraDor
{
	/// <summary>
	/// Provides the ability to store and load a thumbnail info locally. (i.e. on the phone device).
	/// Provides serialization methods that can be extended by deriving classes.
	/// </summary>
	public class ThumbnailedItemUser 
		: 
		ThumbnailedItem
		, IJSONable, IThumbnailedItem, IThumbnailedItemUser
	{
		#region Private fields and Properties

		/// <summary>
		/// The createdatutc.
		/// </summary>
		private const string kCreatedAtUTC = "createdatutc";
		/// <summary>
		/// The lastmodifiedutc.
		/// </summary>
		private const string kLastModifiedUTC = "lastmodifiedutc";
		/// <summary>
		/// The path.
		/// </summary>
		private const string kPath = "path";
		/// <summary>
		/// The version.
		/// </summary>
		private const string kVersion = "version";
		private const string DeserializationObjectName = "ThumbnailedItemUser";
		private ITimeWrapper timeWrapper;

		#endregion

		#region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailedItemUser"/> class.
        /// Sets the <see cref="ThumbnailedItem.KindName"/> to the specified <paramref name="kindName"/>.
        /// Applies default initializations to the other properties.
        /// </summary>
        /// <param name="kindName">Represents the name of the derived class of <see cref="ThumbnailedItemUser"/> 
        /// that has invoked this constructor.
        /// </param>
        /// <param name="applicationWrapper"></param>
        /// <param name="jsonHelper"></param>
        /// <param name="storage"></param>
        /// <param name="timeWrapper"></param>
		public ThumbnailedItemUser(
			string kindName,
			IApplicationWrapper applicationWrapper, 
			IJSONHelper jsonHelper, 
			IStorage storage,
			ITimeWrapper timeWrapper
		)
			: this(
				kindName, 
			    Guid.Empty, 
			    UnityEngine.Color.white, 
			    DateTime.UtcNow, 
			    DateTime.MinValue, 
			    string.Empty, 
			    new List<string>(), 
				applicationWrapper,
				jsonHelper,
			    storage,
			    timeWrapper
            )
		{
			//No explicit initialization to do beyond what has already been done by the above call to the preferred constructor
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ZalraDor.ThumbnailedItemUser"/> class.
		/// </summary>
		/// <param name="kindName">Represents the name of the derived class of <see cref="ThumbnailedItemUser"/> 
		/// that has invoked this constructor.
		/// </param>
		/// <param name="assetID">The asset identifier.</param>
		/// <param name="colour">The colour.</param>
		/// <param name="createdAtUTC">The creation time.</param>
		/// <param name="lastModifiedUTC">The last modification time.</param>
		/// <param name="name">The name.</param>
		/// <param name="path">The path.</param>
		/// <param name="applicationWrapper"></param>
		/// <param name="jsonHelper"></param>
		/// <param name="storage">Storage.</param>
        /// <param name="timeWrapper"></param>
		public ThumbnailedItemUser(string kindName, 
								   Guid assetID, 
								   UnityEngine.Color colour, 
								   DateTime createdAtUTC,
								   DateTime lastModifiedUTC,
								   string name,
								   List<string> path,
								   IApplicationWrapper applicationWrapper,
			                       IJSONHelper jsonHelper,
			                       IStorage storage,
			                       ITimeWrapper timeWrapper
        )
			: base(kindName, assetID, colour, name, applicationWrapper, jsonHelper, storage)
		{			
			// The base constructor has already assigned Name and an empty Path through the
			// overrides below. timeWrapper was still null then, so those assignments did not stamp
			// LastModifiedUTC.
			this.CreatedAtUTC = createdAtUTC;
			// timeWrapper is still unset, so replacing the list here leaves the modified time
			// alone.
			this.Path = path;
			this.Version = 0;
			// Set after Path so the caller's value is the one that remains. Version always starts
			// at 0.
			this.LastModifiedUTC = lastModifiedUTC;
            // Assigned last. Only from here on do the Name and Path setters stamp LastModifiedUTC.
            this.timeWrapper = timeWrapper;
		}

		/// <summary>
		/// Gets the <see cref="DateTime"/> recorded when this instance was created.
		/// </summary>
		/// <value>The created.</value>
		public DateTime CreatedAtUTC
		{
			get;
			protected set;
		}

		/// <summary>
		/// Gets the <see cref="DateTime"/> recorded when 
		/// either this instance was created or last modified.
		/// </summary>
		/// <value>The last modified.</value>
		public DateTime LastModifiedUTC
		{
			get;
			protected set;
		}

		/// <summary>
		/// Gets or sets the name; setting it updates the last modified time.
		/// </summary>
		/// <value>The name of this instance.</value>
		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
				// Null during the base constructor, and whenever a null wrapper was passed in; the
				// time is then left unchanged.
				if (this.timeWrapper != null)
				{
					this.LastModifiedUTC = this.timeWrapper.UTCNow();
				}
			}
		}

		/// <summary>
		/// Gets or sets the list of <see cref="string"/> representing the path; setting it updates the last modified time.
		/// </summary>
		/// <value>The path.</value>
		public override List<string> Path
		{
			get
			{
				return base.Path;
			}
			set
			{
				// Only replacing the list stamps the time. Adding to or clearing the returned list
				// in place does not.
				base.Path = value;
				if (this.timeWrapper != null)
				{
					this.LastModifiedUTC = this.timeWrapper.UTCNow();
				}
			}
		}

		/// <summary>
		/// Gets the version.
		/// The version of the <see cref="ThumbnailedItemUser"/> *not* the version of the 'user' instance, 
		/// of any class derived from <see cref="ThumbnailedItemUser"/>.
		/// </summary>
		/// <value>The version.</value>
		public int Version
		{
			get;
			protected set;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Deletes the big json file for the user data, and the thumbnails.
		/// </summary>
		/// <returns>The big json file and thumbnails.</returns>
		/// <param name="onComplete">On complete.</param>
		public void DeleteFilesAsync(Action onComplete)
		{
			// Only the Small128 and Medium256 thumbnails are removed; other sizes stay on disk.
			string dataPath = this.GetBigJsonDataSavePath();
			string thumbnailPathSmall128 = this.GetThumbnailSavePath(eThumbnailSize.Small128);
			string thumbnailPathBig256 = this.GetThumbnailSavePath(eThumbnailSize.Medium256);

			// Deletes run one after another, thumbnails first and data last. Each waits for the
			// previous callback, and onComplete runs even if some deletes failed.
			this.DeleteFileIfExistsAsync(thumbnailPathBig256, () =>
			{
				this.DeleteFileIfExistsAsync(thumbnailPathSmall128, () =>
				{
					this.DeleteFileIfExistsAsync(dataPath, onComplete);
				});
			});
		}

		/// <summary>
		/// Deletes a single file with the specified path.
		/// </summary>
		/// <param name="path">The path of the file to delete.</param>
		/// <param name="onComplete">On complete.</param>
		private void DeleteFileIfExistsAsync(string path, Action onComplete)
		{
			storage.FileExistsAsync(path, (bool exists) => 
			{
				if (exists)
				{
					storage.DeleteAsync(
						path, 
						onComplete, 
						(string errorDescription) => 
		                {
			                // A failed delete is only logged, and the chain continues as if the
			                // file were gone.
			                SafeDebug.Log("Failed to delete file for item. " + errorDescription + " Path: " + path);
			                onComplete();
		                }
					);
				}
				else
				{
					onComplete();
				}
			});
		}

		/// <summary>
		/// Returns a thumbnail url string for the requested size.
		/// </summary>
		public override void GetThumbnailLoadUrlAsync(eThumbnailSize size, System.Action<string> onSucceeded, System.Action<string> onFailed)
		{
			this.GetThumbnailUserLoadUrlAsync(size, onSucceeded, onFailed);
		}

		#region IJSONable implementation

		/// <summary>
		/// Populates a JSONable <see cref="Dictionary{String, Object}"/> with public members.
		/// </summary>
		/// <returns>The JSONable.</returns>
		public virtual object JSONable(IJSONHelper jsonHelper)
		{
			return this.JSONableDictionary(jsonHelper);
		}

		/// <summary>
		/// Populates a JSONable <see cref="Dictionary{String, Object}"/> with public members.
		/// </summary>
		/// <returns>The JSONable.</returns>
		protected virtual Dictionary<string, object> JSONableDictionary(IJSONHelper jsonHelper)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			// Keys must match those read in TryDeserialize.
			dict.Add(ThumbnailedItemUser.kVersion, this.Version);
			dict.Add(kAssetID, jsonHelper.JSONable(this.AssetID));
			// Colour is written as a Color but read back as a Color32, so each channel comes back
			// rounded to one of 256 steps.
			dict.Add(kColour, jsonHelper.JSONable(this.Colour));
			dict.Add(kCreatedAtUTC, jsonHelper.JSONable(this.CreatedAtUTC));
			dict.Add(kLastModifiedUTC, jsonHelper.JSONable(this.LastModifiedUTC));
			dict.Add(kName, this.Name);

			// Stored as List<string>, but TryDeserialize requires a List<object>. It can only read
			// this dictionary after a JSON round trip, not directly.
			dict.Add(kPath, this.Path);

			return dict;
		}

		/// <summary>
		/// Populates the current <code>ThumbnailedItemUser</code> using the provided <paramref name="jsonObject"/>.
		/// </summary>
		/// <param name="jsonObject">JSON compatible object.</param>
		/// <param name="jsonHelper">Helper class providing methods to simplify the task of generating the object.</param>
		public virtual bool TryDeserialize(object jsonObject, IJSONHelper jsonHelper)
		{
			bool wasSuccessful = false;

			Dictionary<string, object> dict = jsonObject as Dictionary<string, object>;
			wasSuccessful = !(dict == null);
			if (wasSuccessful)
			{
				int version;
				// Version is assigned before the success check, so a failed read still overwrites
				// it with the helper's out value.
				wasSuccessful = jsonHelper.DeserializeInt(dict, DeserializationObjectName, ThumbnailedItemUser.kVersion, out version);
				this.Version = version;

				Guid assetID = Guid.Empty;
				// Each field is read only if every earlier one succeeded. Fields before a failure
				// stay applied and later ones keep their old values.
				if (wasSuccessful)
				{
					wasSuccessful = jsonHelper.DeserializeGuid(dict, kAssetID, out assetID);
				}
				if (wasSuccessful)
				{
					this.AssetID = assetID;
				}

				UnityEngine.Color32 colour = UnityEngine.Color.white;
				if (wasSuccessful)
				{
					wasSuccessful = jsonHelper.DeserializeColor32(dict, kColour, out colour);
				}
				if (wasSuccessful)
				{
					this.Colour = colour;
				}

				DateTime createdAtUTC = DateTime.MinValue;
				if (wasSuccessful)
				{
					wasSuccessful = jsonHelper.DeserializeDateRoundtripKind(dict, DeserializationObjectName, kCreatedAtUTC, out createdAtUTC);
				}
				if (wasSuccessful)
				{
					// ToUniversalTime converts Local values and treats Unspecified ones as local.
					// Values already in UTC pass through unchanged.
					this.CreatedAtUTC = createdAtUTC.ToUniversalTime(); //To be on the safe side
				}

				string name = string.Empty;
				if (wasSuccessful)
				{
					wasSuccessful = jsonHelper.DeserializeString(dict, DeserializationObjectName, ThumbnailedItemUser.kName, out name);
				}
				if (wasSuccessful)
				{
					// base.Name bypasses the override, so loading does not stamp the modified
					// time.
					base.Name = name;
				}

				object pathObj = null;
				if (wasSuccessful)
				{
					wasSuccessful = dict.TryGetValue(kPath, out pathObj);
				}
				if (wasSuccessful)
				{
					List<object> pathArray = pathObj as List<object>;
					wasSuccessful = !(pathArray == null);
					if (wasSuccessful)
					{
						// Filled in place rather than through the setter, to avoid stamping the
						// time. This also empties a list that may be shared with the constructor's
						// caller.
						this.Path.Clear();
						foreach (var path in pathArray)
						{
							// After the first non-string element, the loop adds nothing more, but
							// the strings before it stay in Path.
							if (wasSuccessful)
							{
								string pathString = path as string;
								wasSuccessful = !(pathString == null);
								if (wasSuccessful)
								{
									this.Path.Add(pathString);
								}
							}
						}
					}
				}

				// Read last, so the stored modification time is the one that remains.
				DateTime lastModifiedUTC = DateTime.MinValue;
				if (wasSuccessful)
				{
					wasSuccessful = jsonHelper.DeserializeDateRoundtripKind(dict, DeserializationObjectName, kLastModifiedUTC, out lastModifiedUTC);
				}
				if (wasSuccessful)
				{
					this.LastModifiedUTC = lastModifiedUTC.ToUniversalTime(); //To be on the safe side
				}
			}

			return wasSuccessful;
		}

		#endregion

		#endregion
	}
}
