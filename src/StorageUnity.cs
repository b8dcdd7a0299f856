/*
 * Implements storage on the local file system with System.IO in callback style: each method
 * reports through onSucceeded or onFailed, and FileExistsAsync through a single bool callback.
 * Everything except the blob download runs synchronously, so the callbacks fire before the method
 * returns. Known System.IO exceptions are caught per type and turned into a message naming the
 * operation and the exception type, while any other exception propagates to the caller. Text and
 * texture saves first create the parent directory through EnsureDirectoryIsPresent, and saving
 * from a blob URL hands the download to the StorageBehaviour_Unity given at construction.
 */
using UnityEngine;
using System.IO;
using System;
using System.IO.IsolatedStorage;
using System.Security;

namespace ZalraDor {
	/// <summary>A storage implementatino for use within unity.</summary>
	public class Storage_Unity : IStorage {

		#region Construction
		/// <summary>
		/// The behaviour is used only by SaveFromBlobUrlAsync, to download bytes.
		/// </summary>
		public Storage_Unity(StorageBehaviour_Unity storageBehaviour) {
			this.storageBehaviour = storageBehaviour;
		}
		#endregion

		#region IStorage implementation
		/// <summary>
		/// Calls back synchronously with the result of File.Exists, which returns false rather than
		/// throwing for null, empty or inaccessible paths.
		/// </summary>
		public void FileExistsAsync(string path, System.Action<bool> onFileExists) {
			if (File.Exists(path)) {
				onFileExists(true);
			}
			else {
				onFileExists(false);
			}
		}

		/// <summary>
		/// No lookup or I/O happens here: the result is the save path with a prefix added by
		/// FileUtil.AddFileProtocolPrefix, and onFailed is never called.
		/// </summary>
		public void GetTextureLoadUrlAsync(string savepath, System.Action<string> onSucceeded, System.Action<string> onFailed) {
			var result = FileUtil.AddFileProtocolPrefix(savepath);
			onSucceeded(result);
		}

		public void LoadTextureFromFileAsync(string path, TextureWrapMode wrapMode, System.Action<Texture2D> onSucceeded, System.Action<string> onFailed) {
			// Accepts a path with or without the prefix that GetTextureLoadUrlAsync adds, and
			// strips it before the file is opened.
			path = FileUtil.PathWithoutFileProtocolPrefix(path);
			// LoadImage resizes the texture to the decoded image, so the starting 16x16 size does
			// not limit it.
			Texture2D loadedTexture2D = new Texture2D(16, 16);

			try {
				using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
					// The whole file is read into memory and then decoded by LoadImage, which
					// takes PNG or JPG data.
					byte[] fileData = new byte[fs.Length];
					fs.Read(fileData, 0, (int)(fs.Length));
					loadedTexture2D.LoadImage(fileData);

				}
			} catch (ArgumentNullException ane) {
				// ArgumentNullException and ArgumentOutOfRangeException are caught before
				// ArgumentException, and the file-specific types before IOException, because C#
				// requires a derived type's clause to come before its base's. Each branch logs,
				// calls onFailed and returns, so the wrap mode and Apply below run only after a
				// successful read.
				string errorMessage = "LoadTextureFromFileAsync failed. ArgumentNullException. " + ane.Message;
				Debug.Log(errorMessage);
				onFailed(errorMessage);
				return;
			} catch (ArgumentOutOfRangeException aoore) {
				string errorMessage = "LoadTextureFromFileAsync failed. ArgumentOutOfRangeException. " + aoore.Message;
				Debug.Log(errorMessage);
				onFailed(errorMessage);
				return;
			} catch (ArgumentException ae) {
				string errorMessage = "LoadTextureFromFileAsync failed. ArgumentException. " + ae.Message;
				Debug.Log(errorMessage);
				onFailed(errorMessage);
				return;
			} catch (System.NotSupportedException nse) {
				string errorMessage = "LoadTextureFromFileAsync failed. NotSupportedException. " + nse.Message;
				Debug.Log(errorMessage);
				onFailed(errorMessage);
				return;
			} catch (FileNotFoundException fnfe) {
				string errorMessage = "LoadTextureFromFileAsync failed. FileNotFoundException. " + fnfe.Message;
				Debug.Log(errorMessage);
				onFailed(errorMessage);
				return;
			} catch (DirectoryNotFoundException dnfe) {
				string errorMessage = "LoadTextureFromFileAsync failed. DirectoryNotFoundException. " + dnfe.Message;
				Debug.Log(errorMessage);
				onFailed(errorMessage);
				return;
			} catch (PathTooLongException ptle) {
				string errorMessage = "LoadTextureFromFileAsync failed. PathTooLongException. " + ptle.Message;
				Debug.Log(errorMessage);
				onFailed(errorMessage);
				return;
			} catch (IOException ioe) {
				string errorMessage = "LoadTextureFromFileAsync failed. IOException. " + ioe.Message;
				Debug.Log(errorMessage);
				onFailed(errorMessage);
				return;
			} catch (SecurityException secEx) {
				string errorMessage = "LoadTextureFromFileAsync failed. SecurityException. " + secEx.Message;
				Debug.Log(errorMessage);
				onFailed(errorMessage);
				return;
			} catch (UnauthorizedAccessException uae) {
				string errorMessage = "LoadTextureFromFileAsync failed. UnauthorizedAccessException. " + uae.Message;
				Debug.Log(errorMessage);
				onFailed(errorMessage);
				return;
			} catch (IsolatedStorageException ise) {
				string errorMessage = "LoadTextureFromFileAsync failed. IsolatedStorageException. " + ise.Message;
				Debug.Log(errorMessage);
				onFailed(errorMessage);
				return;
			}
			// Apply uploads the pixels after the wrap mode is set; each call creates a new
			// Texture2D and hands it to onSucceeded.
			loadedTexture2D.wrapMode = wrapMode;
			loadedTexture2D.Apply();
			onSucceeded(loadedTexture2D);
		}

		public void ReadTextAsync(string path, System.Action<string> onSucceeded, System.Action<string> onFailed) {
			try {
				// onSucceeded runs inside the try, so a listed exception thrown by the callback
				// itself is also reported through onFailed.
				string textContents = File.ReadAllText(path);
				onSucceeded(textContents);


			} catch (ArgumentNullException ane) {
				string errorMessage = "ReadAllText failed. ArgumentNullException. " + ane.Message;
				onFailed(errorMessage);
			} catch (ArgumentException ae) {
				string errorMessage = "ReadAllText failed. ArgumentException. " + ae.Message;
				onFailed(errorMessage);
			} catch (PathTooLongException ptle) {
				string errorMessage = "ReadAllText failed. PathTooLongException. " + ptle.Message;
				onFailed(errorMessage);
			} catch (DirectoryNotFoundException dnfe) {
				string errorMessage = "ReadAllText failed. DirectoryNotFoundException. " + dnfe.Message;
				onFailed(errorMessage);
			} catch (FileNotFoundException fnfe) {
				string errorMessage = "ReadAllText failed. FileNotFoundException. " + fnfe.Message;
				onFailed(errorMessage);
			} catch (IOException ioe) {
				string errorMessage = "ReadAllText failed. IOException. " + ioe.Message;
				onFailed(errorMessage);
			} catch (UnauthorizedAccessException uae) {
				string errorMessage = "ReadAllText failed. UnauthorizedAccessException. " + uae.Message;
				onFailed(errorMessage);
			} catch (NotSupportedException nse) {
				string errorMessage = "ReadAllText failed. NotSupportedException. " + nse.Message;
				onFailed(errorMessage);
			} catch (SecurityException se) {
				string errorMessage = "ReadAllText failed. SecurityException. " + se.Message;
				onFailed(errorMessage);
			} catch (IsolatedStorageException ise) {
				string errorMessage = "ReadAllText failed. IsolatedStorageException. " + ise.Message;
				onFailed(errorMessage);
			}
		}

		public void SaveFromBlobUrlAsync(string blobUrl, string destinationName, System.Action onSucceeded, System.Action<string> onFailed) {
			// Only the download goes through the behaviour. When its bytes arrive they are written
			// to destinationName, and a download failure goes straight to the caller's onFailed.
			storageBehaviour.DownloadBytesAsync(
				blobUrl, 
				blob => {
					OnSaveFromBlobUrlSucceeded(blob, destinationName, onSucceeded, onFailed);
				}, onFailed
			);
		}

		private void OnSaveFromBlobUrlSucceeded(byte[] blob, string destinationPath, System.Action onSucceeded, System.Action<string> onFailed) {
			try {
				// WriteAllBytes creates or overwrites the file. Unlike the text and texture saves,
				// the parent directory is not created first, so it must already exist; a missing
				// one is reported as DirectoryNotFoundException.
				File.WriteAllBytes(destinationPath, blob);
				onSucceeded();
			} catch (ArgumentNullException ane) {
				string errorMessage = "SaveFromBlob failed. ArgumentNullException. " + ane.Message;
				onFailed(errorMessage);
			} catch (ArgumentException ae) {
				string errorMessage = "SaveFromBlob failed. ArgumentException. " + ae.Message;
				onFailed(errorMessage);
			} catch (PathTooLongException ptle) {
				string errorMessage = "SaveFromBlob failed. PathTooLongException. " + ptle.Message;
				onFailed(errorMessage);
			} catch (DirectoryNotFoundException dnfe) {
				string errorMessage = "SaveFromBlob failed. DirectoryNotFoundException. " + dnfe.Message;
				onFailed(errorMessage);
			} catch (FileNotFoundException fnfe) {
				string errorMessage = "SaveFromBlob failed. FileNotFoundException. " + fnfe.Message;
				onFailed(errorMessage);
			} catch (IOException ioe) {
				string errorMessage = "SaveFromBlob failed. IOException. " + ioe.Message;
				onFailed(errorMessage);
			} catch (UnauthorizedAccessException uae) {
				string errorMessage = "SaveFromBlob failed. UnauthorizedAccessException. " + uae.Message;
				onFailed(errorMessage);
			} catch (NotSupportedException nse) {
				string errorMessage = "SaveFromBlob failed. NotSupportedException. " + nse.Message;
				onFailed(errorMessage);
			} catch (SecurityException se) {
				string errorMessage = "SaveFromBlob failed. SecurityException. " + se.Message;
				onFailed(errorMessage);
			} catch (IsolatedStorageException ise) {
				string errorMessage = "SaveFromBlob failed. IsolatedStorageException. " + ise.Message;
				onFailed(errorMessage);
			}
		}

		public void SaveTextAsync(string text, string destinationName, System.Action onSucceeded, System.Action<string> onFailed) {
			SafeDebug.Log("SaveTextAsync()");
			// The write runs only inside the success callback of EnsureDirectoryIsPresent; a
			// directory failure is prefixed and passed on instead.
			EnsureDirectoryIsPresent(destinationName, () => {
				SafeDebug.Log("SaveTextAsync() directory is present.");
				try {
					// WriteAllText creates the file or overwrites an existing one.
					File.WriteAllText(destinationName, text);
					SafeDebug.Log("SaveTextAsync() WriteAllText succeeded.");
					onSucceeded();
				} catch (ArgumentNullException ane) {
					string errorMessage = "WriteAllText failed. ArgumentNullException. " + ane.Message;
					onFailed(errorMessage);
				} catch (ArgumentException ae) {
					string errorMessage = "WriteAllText failed. ArgumentException. " + ae.Message;
					onFailed(errorMessage);
				} catch (DirectoryNotFoundException dnfe) {
					string errorMessage = "WriteAllText failed. DirectoryNotFoundException. " + dnfe.Message;
					onFailed(errorMessage);
				} catch (PathTooLongException ptle) {
					string errorMessage = "WriteAllText failed. PathTooLongException. " + ptle.Message;
					onFailed(errorMessage);
				} catch (FileNotFoundException fnfe) {
					string errorMessage = "WriteAllText failed. FileNotFoundException. " + fnfe.Message;
					onFailed(errorMessage);
				} catch (IOException ioe) {
					string errorMessage = "WriteAllText failed. IOException. " + ioe.Message;
					onFailed(errorMessage);
				} catch (NotSupportedException nse) {
					string errorMessage = "WriteAllText failed. NotSupportedException. " + nse.Message;
					onFailed(errorMessage);
				} catch (UnauthorizedAccessException uae) {
					string errorMessage = "WriteAllText failed. UnauthorizedAccessException. " + uae.Message;
					onFailed(errorMessage);
				} catch (IsolatedStorageException ise) {
					string errorMessage = "WriteAllText failed. IsolatedStorageException. " + ise.Message;
					onFailed(errorMessage);
				}
			}, errorDescription => {
				// Both failure paths reach the same onFailed, and this prefix tells directory
				// errors apart from write errors.
				string errorMessage = "SaveText failed, can't create directory. " + errorDescription;
				onFailed(errorMessage);
			});
		}

		public void SaveTextureAsync(Texture2D texture, string destinationName, System.Action onSucceeded, System.Action<string> onFailed) {
			byte[] bytes;
			// The encoding is chosen from the destination extension: a JPG extension, as judged by
			// FileUtil, gets JPEG, and anything else, including no extension, gets PNG. Encoding
			// happens before the directory step, so it runs even if the save later fails.
			if (FileUtil.PathExtensionIsJPG(destinationName)) {
				bytes = texture.EncodeToJPG();
			} else {
				bytes = texture.EncodeToPNG();
			}
			EnsureDirectoryIsPresent(destinationName, () => {
				try {
					// FileMode.Create truncates an existing file or makes a new one; the bytes are
					// written in one call, and the stream is closed when the using block ends,
					// before onSucceeded.
					using (var stream = File.Open(destinationName, FileMode.Create)) {
						System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
						writer.Write(bytes);
					}
					onSucceeded();
				} catch (ArgumentNullException ane) {
					string errorMessage = "SaveTexture failed. ArgumentNullException. " + ane.Message;
					onFailed(errorMessage);
				} catch (ArgumentOutOfRangeException aoor) {
					string errorMessage = "SaveTexture failed. ArgumentOutOfRangeException. " + aoor.Message;
					onFailed(errorMessage);
				} catch (ArgumentException ae) {
					string errorMessage = "SaveTexture failed. ArgumentException. " + ae.Message;
					onFailed(errorMessage);
				} catch (PathTooLongException ptle) {
					string errorMessage = "SaveTexture failed. PathTooLongException. " + ptle.Message;
					onFailed(errorMessage);
				} catch (DirectoryNotFoundException dnfe) {
					string errorMessage = "SaveTexture failed. DirectoryNotFoundException. " + dnfe.Message;
					onFailed(errorMessage);
				} catch (FileNotFoundException fnfe) {
					string errorMessage = "SaveTexture failed. FileNotFoundException. " + fnfe.Message;
					onFailed(errorMessage);
				} catch (IOException ioe) {
					string errorMessage = "SaveTexture failed. IOException. " + ioe.Message;
					onFailed(errorMessage);
				} catch (UnauthorizedAccessException uae) {
					string errorMessage = "SaveTexture failed. UnauthorizedAccessException. " + uae.Message;
					onFailed(errorMessage);
				} catch (NotSupportedException nse) {
					string errorMessage = "SaveTexture failed. NotSupportedException. " + nse.Message;
					onFailed(errorMessage);
				} catch (ObjectDisposedException ode) {
					string errorMessage = "SaveTexture failed. ObjectDisposedException. " + ode.Message;
					onFailed(errorMessage);
				} catch (IsolatedStorageException ise) {
					string errorMessage = "SaveTexture failed. IsolatedStorageException. " + ise.Message;
					onFailed(errorMessage);
				}
			}, errorDescription => {
				string errorMessage = "SaveTexture failed, can't create directory. " + errorDescription;
				onFailed(errorMessage);
			});
		}

		public void CreateDirectoryAsync(string directory, Action onSucceeded, Action<string> onFailed) {
			try {
				// Also reached from EnsureDirectoryIsPresent for every text and texture save.
				// CreateDirectory creates any missing parents and succeeds without change if the
				// directory already exists, so repeated saves into one folder still call
				// onSucceeded.
				Directory.CreateDirectory(directory);
				onSucceeded();
			} catch (PathTooLongException ptle) {
				string errorMessage = "CreateDirectory failed. PathTooLongException. " + ptle.Message;
				onFailed(errorMessage);
			} catch (DirectoryNotFoundException dnfe) {
				string errorMessage = "CreateDirectory failed. DirectoryNotFoundException. " + dnfe.Message;
				onFailed(errorMessage);
			} catch (IOException ioe) {
				string errorMessage = "CreateDirectory failed. IOException. " + ioe.Message;
				onFailed(errorMessage);
			} catch (UnauthorizedAccessException uae) {
				string errorMessage = "CreateDirectory failed. UnauthorizedAccessException. " + uae.Message;
				onFailed(errorMessage);
			} catch (ArgumentNullException ane) {
				string errorMessage = "CreateDirectory failed. ArgumentNullException. " + ane.Message;
				onFailed(errorMessage);
			} catch (ArgumentException ae) {
				string errorMessage = "CreateDirectory failed. ArgumentException. " + ae.Message;
				onFailed(errorMessage);
			} catch (NotSupportedException nse) {
				string errorMessage = "CreateDirectory failed. NotSupportedException. " + nse.Message;
				onFailed(errorMessage);
			} catch (IsolatedStorageException ise) {
				string errorMessage = "CreateDirectory failed. IsolatedStorageException. " + ise.Message;
				onFailed(errorMessage);
			}
		}

		public void DeleteAsync(string path, System.Action onSucceeded, System.Action<string> onFailed) {
			try {
				// File.Delete does not throw when the file is absent, as long as its directory
				// exists, so deleting a missing file still calls onSucceeded.
				System.IO.File.Delete(path);
				onSucceeded();
			} catch (ArgumentNullException ane) {
				string errorMessage = "Delete failed. ArgumentNullException. " + ane.Message;
				onFailed(errorMessage);
			} catch (ArgumentException ae) {
				string errorMessage = "Delete failed. ArgumentException. " + ae.Message;
				onFailed(errorMessage);
			} catch (DirectoryNotFoundException dnfe) {
				string errorMessage = "Delete failed. DirectoryNotFoundException. " + dnfe.Message;
				onFailed(errorMessage);
			} catch (PathTooLongException ptle) {
				string errorMessage = "Delete failed. PathTooLongException. " + ptle.Message;
				onFailed(errorMessage);
			} catch (IOException ioe) {
				string errorMessage = "Delete failed. IOException. " + ioe.Message;
				onFailed(errorMessage);
			} catch (NotSupportedException nse) {
				string errorMessage = "Delete failed. NotSupportedException. " + nse.Message;
				onFailed(errorMessage);
			} catch (UnauthorizedAccessException uae) {
				string errorMessage = "Delete failed. UnauthorizedAccessException. " + uae.Message;
				onFailed(errorMessage);
			} catch (IsolatedStorageException ise) {
				string errorMessage = "Delete failed. IsolatedStorageException. " + ise.Message;
				onFailed(errorMessage);
			}
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Takes the directory part of the full path, so "a/b/c.png" gives "a/b", and creates it
		/// through CreateDirectoryAsync, passing the same two callbacks along.
		/// </summary>
		void EnsureDirectoryIsPresent (string fullPathNameIncludingFileName, Action onSucceeded, Action<string> onFailed) {
			string directoryName = null;
			try {
				// GetDirectoryName throws only for invalid or overlong paths; those are reported
				// and the method stops before any directory is created.
				directoryName = System.IO.Path.GetDirectoryName(fullPathNameIncludingFileName);
			} catch (ArgumentException ae) {
				string errorMessage = "ArgumentException when getting directory. " + ae.Message;
				onFailed(errorMessage);
				return;
			} catch (PathTooLongException ptle) {
				string errorMessage = "PathTooLongException when getting directory. " + ptle.Message;
				onFailed(errorMessage);
				return;
			}
			CreateDirectoryAsync(directoryName, onSucceeded, onFailed);
		}
		#endregion

		#region Private members
		/// <summary>
		/// Set once by the constructor and held for the life of the storage; it is touched only
		/// when a blob download is requested.
		/// </summary>
		StorageBehaviour_Unity storageBehaviour;
		#endregion
	}
}
