using System;
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

/// <summary>
/// Saves a new asset's texture, its small copy and its two thumbnails through the storage, one after the other
/// (the storage encodes each as PNG or JPG from the extension of the path it is given), then calls back.
/// The first failure stops the saving and is reported.
/// </summary>
public class TextureAssetSaver : ITextureAssetSaver
{
    private IStorage storage;

    public TextureAssetSaver(IStorage storage)
    {
        this.storage = storage;
    }

    public void BeginSave(Texture2D mediumTexture, Texture2D smallTexture, Texture2D mediumThumbnail, Texture2D smallThumbnail, string fullTextureFilePath, string savePathForMediumTexture, string savePathForSmallTexture, string savePathForMediumThumbnail, string savePathForSmallThumbnail, Action onSaveSucceeded, Action<string> onSaveFailed)
    {
        SafeDebug.Log("TextureAssetSaver.BeginSave() of the picture from " + fullTextureFilePath);

        var textures = new Queue<KeyValuePair<Texture2D, string>>();
        textures.Enqueue(new KeyValuePair<Texture2D, string>(mediumTexture, savePathForMediumTexture));
        textures.Enqueue(new KeyValuePair<Texture2D, string>(smallTexture, savePathForSmallTexture));
        textures.Enqueue(new KeyValuePair<Texture2D, string>(mediumThumbnail, savePathForMediumThumbnail));
        textures.Enqueue(new KeyValuePair<Texture2D, string>(smallThumbnail, savePathForSmallThumbnail));

        SaveNext(textures, onSaveSucceeded, onSaveFailed);
    }

    private void SaveNext(Queue<KeyValuePair<Texture2D, string>> textures, Action onSaveSucceeded, Action<string> onSaveFailed)
    {
        if (textures.Count > 0)
        {
            KeyValuePair<Texture2D, string> texture = textures.Dequeue();
            storage.SaveTextureAsync(texture.Key, texture.Value, () =>
            {
                SaveNext(textures, onSaveSucceeded, onSaveFailed);
            }, error =>
            {
                SafeDebug.LogError("TextureAssetSaver failed to save " + texture.Value + ": " + error);
                onSaveFailed(error);
            });
        }
        else
        {
            SafeDebug.Log("TextureAssetSaver saved the textures and thumbnails.");
            onSaveSucceeded();
        }
    }
}
