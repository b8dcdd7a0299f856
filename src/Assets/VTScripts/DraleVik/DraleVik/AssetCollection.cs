/*
 * Keeps a list of assets together with an ID-keyed lookup, and builds relative thumbnail paths for
 * the asset type T. Add and RefreshAccessKeys keep the lookup in step with the list, while Count,
 * Item and AssetIDOfItem read the list by position. BeginContains scans the list and calls back
 * before it returns. The other Begin methods only store their arguments for a subclass to act on.
 * The two thumbnail helpers create a throwaway T and read its folder, suffix and size properties
 * to build a path.
 */
namespace DraleVik
{
    using System;
    using System.Collections.Generic;
    using TorvaTia;
    using ZalraDor;

    /// <summary>A collection of assets, either user made or included in the game.</summary>
    /// <typeparam name="T">The type of asset this collection will contain.</typeparam>
    public class AssetCollection<T> : ITexturedAssetCollection where T : AssetBase, new()
    {
        /// <summary>
        /// Maps an asset ID to the first asset added with that ID. If Assets is changed directly,
        /// RefreshAccessKeys must be called, or TryGetAsset will see stale entries.
        /// </summary>
        protected Dictionary<Guid, T> assetFromGuid;

        /// <summary>
        /// Saved by BeginRemove; this base class removes nothing itself.
        /// </summary>
        protected bool recordTheDeletion;

        private Action onRemoveCompleted;

        /// <summary>
        /// Saved by BeginGetTextureLoadUrl so that an overriding collection can report its result
        /// later.
        /// </summary>
        protected Action<string> onGetTextureLoadUrlSucceeded;
        protected Action<string> onGetTextureLoadUrlFailed;

        public AssetCollection()
        {
            this.Assets = new List<T>();
            this.assetFromGuid = new Dictionary<Guid, T>();
            this.Name = string.Empty;
        }

        public string Name { get; set; }

        public List<T> Assets { get; set; }

        public int Count
        {
            get
            {
                // Counts list entries, so two assets with the same ID count twice even though the
                // lookup holds only one of them.
                return this.Assets.Count;
            }
        }

        public virtual bool IsEditable
        {
            get
            {
                // The base collection reports itself as not editable; subclasses override this.
                return false;
            }
        }

        /// <summary>
        /// Setter only; the base class ignores the value.
        /// </summary>
        public virtual int MaxTexturesInCache
        {
            set
            {
            }
        }

        public void Add(T asset)
        {
            this.Assets.Add(asset);

            // A duplicate ID is still added to the list, but the lookup keeps the earlier asset.
            // For example, adding A and then B, both with ID g, gives Count 2, and TryGetAsset(g)
            // returns A.
            if (this.assetFromGuid.ContainsKey(asset.AssetID) == false)
            {
                this.assetFromGuid.Add(asset.AssetID, asset);
            }
        }

        public Guid AssetIDOfItem(int item)
        {
            // The item is a list position; an index outside 0..Count-1 makes List throw.
            return this.Assets[item].AssetID;
        }

        public virtual void BeginContains(Guid assetID, Action<bool> onContains)
        {
            var returnBool = false;
            // Does a linear scan of the list rather than a dictionary lookup, so it sees assets
            // even when the lookup is stale; onContains is called synchronously.
            foreach (var asset in Assets)
            {
                if (asset.AssetID == assetID)
                {
                    returnBool = true;
                    break;
                }
            }
            SafeDebug.Log(SafeDebug.eRichTextColour.normal, "AssetCollection.BeginContains() returning " + returnBool + ".");
            onContains(returnBool);
        }

        public virtual void BeginGetTextureLoadUrl(Guid assetID, Action<string> onSucceeded, Action<string> onFailed)
        {
            // The base only records the callbacks and calls neither of them.
            this.onGetTextureLoadUrlSucceeded = onSucceeded;
            this.onGetTextureLoadUrlFailed = onFailed;
        }

        /// <summary>Gets the friendly name as text, including escapes suitable for use in a URI.</summary>
        /// <param name="index">The index of the asset in the collection.</param>
        /// <returns>The friendly name.</returns>
        public string FriendlyNameOfItemUriDataStringEscaped(int index)
        {
            string name = this.Assets[index].FriendlyName;
            var sanitizer = new Sanitizer();
            // The name is unescaped with the Sanitizer before Uri.EscapeDataString percent-encodes
            // it (for example, a space becomes %20).
            var unescaped = sanitizer.UnescapeUserInput(name);
            var escaped = System.Uri.EscapeDataString(unescaped);
            return escaped;
        }

        public T Item(int index)
        {
            return this.Assets[index];
        }

        public void RefreshAccessKeys()
        {
            // Rebuilds the lookup in list order, so the first asset with a given ID wins, as it
            // does in Add.
            this.assetFromGuid.Clear();
            foreach (var asset in this.Assets)
            {
                if (this.assetFromGuid.ContainsKey(asset.AssetID) == false)
                {
                    this.assetFromGuid.Add(asset.AssetID, asset);
                }
            }
        }

        public virtual void BeginRemove(
            Guid assetID,
            bool recordTheDeletion,
            Action onRemoveCompleted)
        {
            // The base only records the flag and callback; the asset stays in the collection.
            this.recordTheDeletion = recordTheDeletion;
            this.onRemoveCompleted = onRemoveCompleted;
        }

        public bool TryGetAsset(Guid assetID, out T asset)
        {
            // Reads only the lookup, so it finds only what Add or RefreshAccessKeys indexed.
            return this.assetFromGuid.TryGetValue(assetID, out asset);
        }

        public virtual bool TryGetTextureLoadUrl(Guid asset, out string textureLoadPath)
        {
            // The base collection offers no texture or thumbnail URLs; subclasses override these
            // methods.
            textureLoadPath = null;
            return false;
        }

        public virtual bool TryGetThumbnailLoadUrlOfItem(int item, int size, out string textureLoadPath)
        {
            textureLoadPath = null;
            return false;
        }

        public virtual void Update()
        {
        }

        protected string IncludedThumbnailRelativePath(string textureName, int size)
        {
            // The instance exists only to read per-type properties; the new() constraint allows it
            // to be created.
            T instance = new T();
            string thumbnailFolder;
            string thumbnailFileNameSuffix;
            // Only a size equal to ThumbnailMediumSize picks the default folder. Any other value,
            // 128 or not, picks the half folder and the small suffix.
            if (size != instance.ThumbnailMediumSize)
            {
                thumbnailFolder = instance.ThumbnailHalfSubFolder;
                thumbnailFileNameSuffix = instance.IncludedThumbnailSmallFileNameSuffix;
            }
            else
            {
                thumbnailFolder = instance.ThumbnailDefaultSubFolder;
                thumbnailFileNameSuffix = instance.IncludedThumbnailMediumFileNameSuffix;
            }

            var folder = FileUtil.Combine(
                instance.ThumbnailFolder,
                thumbnailFolder);

            // Included thumbnails get no file extension here, unlike the extra thumbnail path.
            var thumbFileName = textureName + "thumb" + thumbnailFileNameSuffix;

            var thumbRelativePath = FileUtil.Combine(folder, thumbFileName);

            return thumbRelativePath;
        }

        protected string ExtraThumbnailRelativePath(string textureName, int size)
        {
            T instance = new T();
            string thumbnailFolder;
            string thumbnailFileNameSuffix;
            if (size != instance.ThumbnailMediumSize)
            {
                thumbnailFolder = instance.ThumbnailHalfSubFolder;
                thumbnailFileNameSuffix = instance.ExtraThumbnailSmallFileNameSuffix;
            }
            else
            {
                thumbnailFolder = instance.ThumbnailDefaultSubFolder;
                thumbnailFileNameSuffix = instance.ExtraThumbnailMediumFileNameSuffix;
            }

            var folder = FileUtil.Combine(
                instance.ThumbnailFolder,
                thumbnailFolder);

            var thumbFileName = textureName + "thumb" + thumbnailFileNameSuffix;

            // With AssetBase's defaults, texture "x" at size 256 combines "Thumbnails", "256" and
            // "xthumb256", then appends ".png".
            var thumbRelativePath = FileUtil.Combine(folder, thumbFileName) + "." + instance.FileExtension;

            return thumbRelativePath;
        }
    }
}
