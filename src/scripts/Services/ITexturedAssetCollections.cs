/*
 * Textured-asset collections addressed by collection and item index, with texture and thumbnail
 * lookup, a write-only cache limit, and tracking of deleted user assets. BeginRemove can record
 * the deletion and calls back when it completes, while deleted IDs are listed and then cleared one
 * at a time. Save paths are built from a texture name plus either a medium-size flag or a
 * thumbnail size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorvaTia
{
    public interface ITexturedAssetCollections
    {
        int Count { get; }
        int MaxTexturesInCache { set; }
        void BeginRemove(Guid assetID, bool recordTheDeletion, Action onRemoveCompleted);
        /// <summary>
        /// Indexed lookups take the item first and the collection second.
        /// </summary>
        Guid AssetIDOfItemInCollection(int item, int collection);
        void ClearDeletedUserAsset(Guid assetID);
        List<Guid> DeletedUserAssets();
        int ItemsInCollection(int collection);
        string FriendlyNameOfItemInCollectionUriDataStringEscaped(int item, int collection);
        bool CollectionIsEditable(int collection);
        /// <summary>
        /// The bool result tells whether the collection has a choosable name to return.
        /// </summary>
        bool TryGetNameOfChoosableCollection(int collection, out string name);
        void SaveUserCollectionAsync();
        void Sort();
        string TextureLoadUrlOfItemInCollection(int item, int collection);
        bool TryGetTexture(Guid assetID, out Texture2D texture);
        bool TryGetThumbnailForItemInCollection(int item, int collection, int size, out Texture2D thumbnail);
        void Update();
        string UserTextureSavePath(string textureName, bool isMediumSized);
        string UserThumbnailSavePath(string textureName, int size);
    }
}
