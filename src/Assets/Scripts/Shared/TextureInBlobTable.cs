/*
 * Holds the blob entries listed for one storage container and deletes the current user's blob for
 * an asset. Import replaces the entry list from parsed JSON, and Contains and TryGetUrl search
 * that list. BeginDelete sends a DELETE whose query names this container and the escaped
 * user/asset blob name, then reports through the stored success callback.
 */
using System;
using System.Collections.Generic;
using TorvaTia;
using ZalraDor;

namespace DraleVik {
	public class TextureInBlobTable {
		private List<TextureInBlob> textures;
		private IMobileServiceClient msClient;
		private Action onSucceeded;

		public TextureInBlobTable(
			string containerName,
			IMobileServiceClient client
			)
		{
			this.ContainerName = containerName;
			this.msClient = client;
		}
		
		public string ContainerName { get; private set; }

		public int Count
		{
			get
			{
				// Reports 0 before any Import, when the list is still null.
				return (this.textures != null) ? this.textures.Count : 0;
			}
		}

		/// <summary>
		/// Import must have run first: the list is null until then. Names compare
		/// case-insensitively.
		/// </summary>
		public bool Contains(string fullBlobName)
		{
			foreach (TextureInBlob texture in this.textures)
			{
				if (texture.Name.Equals(fullBlobName, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		public void BeginDelete(Guid assetID, Action onSucceeded, Action<string> onFailed)
		{
			// One callback is stored per instance, so a second BeginDelete before the first
			// completes replaces it.
			this.onSucceeded = onSucceeded;

			string fullBlobName = MobileServiceUrlBuilder.CombinePaths(this.msClient.CurrentUser.UserId, assetID.ToString());
			string uriFragment = "tables/blobblobs/1";
			// The blob name is escaped so characters such as "/" in the user/asset path stay
			// inside the blobName value instead of breaking the query.
			string query = "containerName=" + this.ContainerName + "&blobName=" + Uri.EscapeDataString(fullBlobName);
			string combinedURL = MobileServiceUrlBuilder.CombinePathAndQuery(uriFragment, query);
			this.msClient.HttpClient.BeginRequest("DELETE", combinedURL, string.Empty, this.OnDeleteSucceeded, onFailed);
		}

		public void OnDeleteSucceeded(string response)
		{
			SafeDebug.Log("EndDelete() on container: " + this.ContainerName);
			this.onSucceeded();
		}

		public bool Import(List<object> jsonList)
		{
			// The list is replaced before parsing, so a false return leaves only the entries
			// parsed before the bad one.
			this.textures = new List<TextureInBlob>();
			foreach (var obj in jsonList)
			{
				try
				{
					if (obj is Dictionary<string, object>)
					{
						var dict = (Dictionary<string, object>)obj;
						TextureInBlob texture = new TextureInBlob();
						if (texture.Deserialize(dict))
						{
							this.textures.Add(texture);
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				catch (InvalidCastException)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Return the URL of the texture in this container meant for the specified asset.
		/// </summary>
		/// <returns><c>true</c>, if get url was found, <c>false</c> otherwise.</returns>
		/// <param name="assetID">Asset ID.</param>
		/// <param name="url">URL.</param>
		public bool TryGetUrl(string assetID, out string url)
		{
			foreach (var texture in this.textures)
			{
				// Matches by suffix of the stored name, and the first matching entry wins. Import
				// must have run first.
				if (texture.Name.EndsWith(assetID))
				{
					url = texture.Url;
					return true;
				}
			}
			url = string.Empty;
			return false;
		}
	}
}
