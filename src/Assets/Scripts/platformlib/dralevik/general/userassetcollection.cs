using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using DraleVik.UI;

using ZalraDor;

namespace DraleVik
{
    /// <summary>
    /// Asset collection intended for storing assets that are associated with one user, and that user can create and delete.
    /// </summary>
    public class UserAssetCollection<T> : AssetCollection<T>
        where T : TorvaTia.AssetBase, new()
    {
        #region AssetCollection<T>

        public UserAssetCollection()
        {
            // Deleted is read without a null check, so without this line BeginRemove with
            // recordTheDeletion set would throw on a new collection.
            Deleted = new List<System.Guid>();
        }

        public override bool IsEditable
        {
            get
            {
                // Reports the collection as editable on every call.
                return true;
            }
        }
        #endregion    //  AssetCollection<T>
        #region delete helper

        /// <summary>
        /// IDs are added in removal order, and only when recordTheDeletion is set. List.Add does
        /// not check for duplicates, so recording the same ID twice stores it twice. The setter is
        /// public; if it is set to null, a later recorded removal throws.
        /// </summary>
        public List<System.Guid> Deleted
        {
            get;
            set;
        }

        #endregion    //  delete helper
        #region helper methods; Init, ClearDeleted etc

        /// <summary>
        /// Stores the three services that the path, remove and save methods read, so it must run
        /// before any of them. The log line only reports whether storage arrived null.
        /// </summary>
        public void Init(IApplicationWrapper applicationWrapper, IStorage storage, ITextureAssetSaver textureAssetSaver)
        {

            this.applicationWrapper = applicationWrapper;
            this.storage = storage;
            this.textureAssetSaver = textureAssetSaver;

            SafeDebug.Log("Initing UserAssetCollection, this.storage is null: " + (this.storage == null));
        }

        /// <summary>
        /// List.Remove drops only the first matching entry and does nothing if the ID is absent, so
        /// an ID recorded twice needs two calls.
        /// </summary>
        public void ClearDeletedAsset(System.Guid guid)
        {
            Deleted.Remove(guid);
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes the caller makes appear in Deleted
        /// and the other way round.
        /// </summary>
        public List<System.Guid> DeletedAssets()
        {
            return Deleted;
        }
        #endregion    //  helper methods; Init, ClearDeleted etc
        #region IAssetSource<T>

        public override bool TryGetTextureLoadUrl(System.Guid assetID, out string textureLoadUrl)
        {
            T asset;
            if (assetFromGuid.TryGetValue(assetID, out asset))
            {
                bool mediumSize = DeviceSpec.Current.UseMediumSizedTextures;
                string texturePath = TextureSavePath(asset.TextureName, mediumSize);
                textureLoadUrl = "file://" + texturePath;
                return true;
            }

            textureLoadUrl = null;
            return false;
        }
        #endregion    //  IAssetSource<T>
        #region IAssetsFeed<T>

        /// <summary>
        /// Unlike TryGetTextureLoadUrl, this uses the ID's string form as the texture name and does
        /// no lookup. onSucceeded runs synchronously after the base call, and this override never
        /// calls onFailed.
        /// </summary>
        public override void BeginGetTextureLoadUrl(Guid assetID, Action<string> onSucceeded, Action<string> onFailed)
        {
            base.BeginGetTextureLoadUrl(assetID, onSucceeded, onFailed);
            string textureSavePath = TextureSavePath(assetID.ToString(), DeviceSpec.Current.UseMediumSizedTextures);
            string textureUrl = "file://" + textureSavePath;
            onSucceeded(textureUrl);
        }
        #endregion    //  IAssetsFeed<T>
        #region IList<T>

        /// <summary>
        /// Removes the asset with the given ID from the collection and deletes its textures and thumbnails.
        /// </summary>
        public override void BeginRemove(System.Guid assetID, bool recordTheDeletion, Action onRemoveCompleted)
        {
            SafeDebug.Log("UserAssetCollection<T>.BeginRemove()");
            // The base call runs first and also receives onRemoveCompleted; this method calls
            // onRemoveCompleted again at its end.
            base.BeginRemove(assetID, recordTheDeletion, onRemoveCompleted);
            // Only recorded removals reach Deleted. Passing false removes the files and entries
            // without adding to Deleted.
            if(recordTheDeletion)
            {
                Deleted.Add(assetID);
                SafeDebug.Log("Added to deleted user assets: " + assetID);
            }
            else
            {
                SafeDebug.Log("Deletion not recorded.");
            }

            // The dictionary indexer throws KeyNotFoundException for an unknown ID, so the removal
            // stops here after any recording above.
            T asset = assetFromGuid[assetID];
            string textureName = asset.TextureName;

            // Delete the texture and thumbnail image files.
            var pathToDelete = TextureSavePath(textureName, true);
            
            // The four deletes start without waiting for each other. Their success callbacks are
            // empty and failures are only logged, so the asset leaves the collection below even if
            // a file delete later fails.
            storage.DeleteAsync(pathToDelete, 
                                ()   => { }, 
                                (string s) => { SafeDebug.LogError("Failed to delete medium texture: " + pathToDelete); }
            );

            storage.DeleteAsync(TextureSavePath(asset.TextureName, false), 
                                () => {}, 
                                (string s) => { SafeDebug.LogError("Failed to delete small texture."); }
            );

            // Thumbnail paths use the asset's size properties, the same ones
            // BeginSaveTexturesAndThumbnails reads from a default T when it names the files.
            storage.DeleteAsync(ThumbnailSavePath(asset.TextureName, asset.ThumbnailMediumSize),
                                () => { },
                                (string s) => { SafeDebug.LogError("Failed to delete medium thumbnail."); }
            );

            storage.DeleteAsync(ThumbnailSavePath(asset.TextureName, asset.ThumbnailSmallSize),
                                () => { },
                                (string s) => { SafeDebug.LogError("Failed to delete small thumbnail."); }
            );

            // Remove this item from the user's collection.
            assetFromGuid.Remove(assetID);
            // List.Remove uses the asset's equality and removes only the first match.
            Assets.Remove(asset);
            // This runs synchronously, so the asynchronous file deletes may still be pending when
            // it fires.
            onRemoveCompleted();
        }

        /// <summary>
        /// Save textures and thumbnails for the given texture name and texture.
        /// </summary>
        /// <param name="textureName">Name for the saved textures and thumbnails.</param>
        /// <param name="mediumOrSmallImageFilePath">Image file path that contains the picture.</param>
        public void BeginSaveTexturesAndThumbnails(string textureName, Texture2D mediumOrSmallTexture, string mediumOrSmallImageFilePath, Action onSaveSucceeded, Action<string>onSaveFailed)
        {
            SafeDebug.Log("BeginSaveTexturesAndThumbnails()");
            // A default T supplies only the per-type size properties; the item is not saved or
            // added to the collection.
            T item = new T();
            var mediumTexturePath = TextureSavePath(textureName, true);
            var smallTexturePath = TextureSavePath(textureName, false);
            var mediumThumbnailPath = ThumbnailSavePath(textureName, item.ThumbnailMediumSize);
            var smallThumbnailPath = ThumbnailSavePath(textureName, item.ThumbnailSmallSize);

            // get the mip map levels of extant size textures.
            int downscaledSmallTextureMipLevel = GraphicsUtil.MipMapLevelForSize(mediumOrSmallTexture.width, item.TextureSmallSize);
            // Every level is computed from the input's width alone, so the input is treated as
            // square. In Unity, mip level n is width >> n pixels wide; for example, a 2048 input
            // at level 1 gives 1024.
            int mediumThumbnailMipLevel = GraphicsUtil.MipMapLevelForSize(mediumOrSmallTexture.width, item.ThumbnailMediumSize);
            int smallThumbnailMipLevel = GraphicsUtil.MipMapLevelForSize(mediumOrSmallTexture.width, item.ThumbnailSmallSize);

            Texture2D downscaledSmallTexture;
            // On medium-texture devices a separate small texture is made from the input. Otherwise
            // the input itself serves as the small texture, and both arguments to the saver refer
            // to one object.
            if (DeviceSpec.Current.UseMediumSizedTextures)
            {
                // Copy medium contents into a small texture. Since TextureMediumSize is evenly divisible 
                // by TextureSmallSize, mediumTexture.GetPixels(mipLevel) returns pixels we can inject safely into the small texture.
                downscaledSmallTexture = new Texture2D((int)item.TextureSmallSize, (int)item.TextureSmallSize);
                // SetPixels takes exactly TextureSmallSize squared colors here, so the chosen mip
                // level must have that size.
                downscaledSmallTexture.SetPixels(mediumOrSmallTexture.GetPixels(downscaledSmallTextureMipLevel));
            }
            else
            {
                downscaledSmallTexture = mediumOrSmallTexture;
            }

            // Thumbnail sizes are sometimes larger than the input texture. In that case, the input texture
            // is used as the smallest of the available sizes.
            int mediumThumbnailSize  = Math.Min(item.ThumbnailMediumSize, mediumOrSmallTexture.width);
            // For example, a ThumbnailMediumSize of 256 with a 128-wide input gives a 128
            // thumbnail, so a thumbnail is never wider than the input.
            int smallThumbnailSize   = Math.Min(item.ThumbnailSmallSize, mediumOrSmallTexture.width);

            // thumbnail sizes are not necessarily square, we just use the texture's width for the depth.
            Texture2D mediumThumbnail = new Texture2D(mediumThumbnailSize, mediumThumbnailSize);
            mediumThumbnail.SetPixels(mediumOrSmallTexture.GetPixels(mediumThumbnailMipLevel));

            Texture2D smallThumbnail  = new Texture2D(smallThumbnailSize, smallThumbnailSize);
            smallThumbnail.SetPixels(mediumOrSmallTexture.GetPixels(smallThumbnailMipLevel));

            // Every texture and target path goes to the saver in one call, and the saver reports
            // the result. This method never calls onSaveSucceeded or onSaveFailed itself.
            textureAssetSaver.BeginSave(mediumOrSmallTexture, 
                                        downscaledSmallTexture,
                                        mediumThumbnail, 
                                        smallThumbnail, 
                                        mediumOrSmallImageFilePath, 
                                        mediumTexturePath,
                                        smallTexturePath,
                                        mediumThumbnailPath,
                                        smallThumbnailPath,
                                        onSaveSucceeded, 
                                        onSaveFailed);
        }

        /// <summary>
        /// Sorts Assets in place by FriendlyName, ignoring case under the current culture.
        /// List.Sort is not stable, so items with equal names may change order.
        /// </summary>
        public void Sort()
        {
            Assets.Sort((T x, T y) 
                => string.Compare(x.FriendlyName, y.FriendlyName, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Builds PersistentDataPath/StoreFolder/size folder/name.FileExtension. For a MapAsset
        /// named "abc" and a medium size, that is
        /// PersistentDataPath/Maps/ExtraTextureMediumFolder/abc.FileExtension.
        /// Directory.CreateDirectory does nothing when the folder exists, so repeat calls are
        /// harmless.
        /// </summary>
        public string TextureSavePath(string textureNameToSave, bool isMediumSized)
        {
            T asset = new T();
            string mapsDir = FileUtil.Combine(applicationWrapper.PersistentDataPath, asset.StoreFolder);

            string subDirName;
            if(isMediumSized)
            {
                subDirName = asset.ExtraTextureMediumFolder;
            }
            else
            {
                subDirName = asset.ExtraTextureSmallFolder;
            }

            string mapTextureDir = FileUtil.Combine(mapsDir, subDirName);
            Directory.CreateDirectory(mapTextureDir);
            string fileName = textureNameToSave;
            fileName += "." + asset.FileExtension;
            string mapTexturePath = FileUtil.Combine(mapTextureDir, fileName);
            return mapTexturePath;
        }

        /// <summary>
        /// The relative part from ExtraThumbnailRelativePath can include subfolders. For that
        /// reason the directory is taken from the full path before it is created.
        /// </summary>
        public string ThumbnailSavePath(string textureName,  int size)
        {
            T asset = new T();
            string mapsDir = FileUtil.Combine(applicationWrapper.PersistentDataPath, asset.StoreFolder);
            string relativeThumbnailPath = ExtraThumbnailRelativePath(textureName, size);
            string mapThumbnailPath = FileUtil.Combine(mapsDir, relativeThumbnailPath);
            string mapThumbnailDir = Path.GetDirectoryName(mapThumbnailPath);
            Directory.CreateDirectory(mapThumbnailDir);
            return mapThumbnailPath;
        }

        /// <summary>
        /// item is a position in Assets, not an ID, and an out-of-range index throws
        /// ArgumentOutOfRangeException. Otherwise the method returns true without checking that the
        /// file exists.
        /// </summary>
        public override bool TryGetThumbnailLoadUrlOfItem(int item, int size, out string thumbnailLoadUrl)
        {
            T asset = Assets[item];
            thumbnailLoadUrl = "file://" + ThumbnailSavePath(asset.TextureName, size);
            return true;
        }
        #endregion    //  IList<T>
        #region variables

        /// <summary>
        /// Set by Init and read by the path, remove and save methods.
        /// </summary>
        private IApplicationWrapper applicationWrapper;
        private IStorage storage;
        private Action onTextureSaveSucceeded;
        private Action<string> onTextureSaveFailed;
        private ITextureAssetSaver textureAssetSaver;

        #endregion    //  variables

    }
}
