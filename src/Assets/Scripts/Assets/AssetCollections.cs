using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using DraleVik;
using TorvaTia;
using ZalraDor;
using System;
using UnityEngine;
using ZalraDor.Async;

/// <summary>
/// Manages collections of assets
/// </summary>
public class AssetCollections<T> : IHttpUseStatus, ITexturedAssetCollections, IAssetCollections<T> where T : AssetBase, new()
{
    public enum Section { User, Included }
    const int LoadOldAssetTimerDelayms = 100;
    public event System.Action<object, EventArgs> UserCollectionChanged;
    System.Action<int> onContains;
    int containsCheckIndex;
    Guid containsCheckAssetID = Guid.Empty;
    int containsCheckForRemovalIndex;
    Guid containsCheckForRemovalAssetID = Guid.Empty;
    bool recordTheDeletion;
    System.Action onRemoveCompleted;
    System.Action<string> onGetTextureLoadUrlSucceeded;
    System.Action<string> onGetTextureLoadUrlFailed;
    List<AssetCollection<T>> choosableCollections;
    List<AssetCollection<T>> displayableCollections;
    UserAssetCollection<T> userCollection;
    public UserAssetCollection<T> UserCollection
    {
        get
        {
            return userCollection;
        }
    }
    DownloadedAssetCollection<T> downloadedCollection;
    IApplicationWrapper applicationWrapper;
    private static IApplicationWrapper staticApplicationWrapper = null;
    IGuidWrapper guidWrapper;
    private static IGuidWrapper staticGuidWrapper;
    IHttpUseStatus httpUseStatus;
    private static IMainThreadTasks staticMainThreadTasks;
    IStorage storage;
    private static IStorage staticStorage;
    ITextureAssetSaver textureAssestSaver;
    private static ITextureAssetSaver staticTextureAssetSaver;
    TextureCache textureCache;
    public bool Downloading
    {
        get
        {
            return downloadedCollection.Downloading;
        }
    }
    public bool HttpInUse
    {
        get
        {
            return downloadedCollection.HttpInUse;
        }
    }
    public int MaxTexturesInCache
    {
        set
        {
            textureCache.MaxTextures = value;
        }
    }

    public int Count
    {
        get
        {
            return choosableCollections.Count;
        }
    }


    /// <summary>
    /// Default constructor. The collections themselves are loaded asynchronously by BeginInit.
    /// </summary>
    public AssetCollections()
    {
        choosableCollections = new List<AssetCollection<T>>();
        displayableCollections = new List<AssetCollection<T>>();
        // AssetManager needs these wrappers because it doesn't have access to Unity's MonoBehaviour Update() method.
        applicationWrapper = staticApplicationWrapper;
        guidWrapper = staticGuidWrapper;
        storage = staticStorage;
        textureAssestSaver = staticTextureAssetSaver;
        textureCache = new TextureCache(2, storage);
    }

    /// <summary>
    /// Constructor which sets up the wrappers directly (use only when testing).
    /// </summary>
    public AssetCollections(IApplicationWrapper applicationWrapper, IGuidWrapper guidWrapper,
        IMainThreadTasks mainThreadTasks, IStorage storage, ITextureAssetSaver textureAssestSaver)
    {
        choosableCollections = new List<AssetCollection<T>>();
        displayableCollections = new List<AssetCollection<T>>();
        this.applicationWrapper = applicationWrapper;
        AssetCollections<T>.staticApplicationWrapper = applicationWrapper;
        this.guidWrapper = guidWrapper;
        AssetCollections<T>.staticGuidWrapper = guidWrapper;
        AssetCollections<T>.staticMainThreadTasks = mainThreadTasks;
        this.storage = storage;
        AssetCollections<T>.staticStorage = storage;
        this.textureAssestSaver = textureAssestSaver;
        AssetCollections<T>.staticTextureAssetSaver = textureAssestSaver;
        textureCache = new TextureCache(2, storage);
    }

    /// <summary>
    /// Asynchronously loads the user, included and downloaded collections.
    /// </summary>
    public void BeginInit(IncludedCollectionMakerBase<T> includedCollectionMaker, IAccountManager accountManager, IAzureMobileServices azure,
        IDeviceSpec deviceSpec, IStorage storage, IHttpUseStatus httpUseStatus, System.Action onInitComplete)
    {
        this.httpUseStatus = httpUseStatus;
        this.storage = storage;
        AssetCollections<T>.staticStorage = storage;
        string userFilePath = FileUtil.Combine(applicationWrapper.PersistentDataPath, new T().UserStoreFileName);
        LoadAsync<UserAssetCollection<T>>(userFilePath, (ITexturedAssetCollection userAssets) =>
        {
            InitLoadUserCollectionFinished(includedCollectionMaker, accountManager, azure, deviceSpec, storage, userAssets, onInitComplete);
        });
    }

    void InitLoadUserCollectionFinished(IncludedCollectionMakerBase<T> includedCollectionMaker, IAccountManager accountManager, IAzureMobileServices azure,
        IDeviceSpec deviceSpec, IStorage storage, ITexturedAssetCollection receivedUserCollection, System.Action onInitComplete)
    {
        UserAssetCollection<T> receivedUserAssets = receivedUserCollection as UserAssetCollection<T>;
        if (receivedUserAssets != null)
        {
            SafeDebug.Log("User collection correctly assigned.");
            userCollection = receivedUserAssets;
            userCollection.RefreshAccessKeys();
        }
        else
        {
            SafeDebug.Log("User collection could not be assigned.");
            userCollection = new UserAssetCollection<T>();
        }
        userCollection.Init(applicationWrapper, storage, textureAssestSaver);
        userCollection.Name = "Mine";
        SafeDebug.Log("Count in user collection when initing: " + userCollection.Count);
        if (userCollection.Count > 0)
        {
            Guid firstAssetID = userCollection.Assets[0].AssetID;
            SafeDebug.Log("AssetID of first item in user collection: " + firstAssetID);
            userCollection.BeginContains(firstAssetID, (bool found) =>
            {
                SafeDebug.Log("Found first item: " + found);
            });
        }
        choosableCollections.Add(userCollection);
        displayableCollections.Add(userCollection);
        string downloadedFilePath = FileUtil.Combine(applicationWrapper.PersistentDataPath, new T().DownloadedStoreFileName);
        LoadAsync<DownloadedAssetCollection<T>>(downloadedFilePath, (ITexturedAssetCollection downloadedAssets) =>
        {
            InitLoadDowloadedCollectionFinished(includedCollectionMaker, accountManager, azure, deviceSpec, downloadedAssets, onInitComplete);
        });
    }

    void InitLoadDowloadedCollectionFinished(IncludedCollectionMakerBase<T> includedCollectionMaker, IAccountManager accountManager, IAzureMobileServices azure,
        IDeviceSpec deviceSpec, ITexturedAssetCollection receivedDownloadedCollection, System.Action onInitComplete)
    {
        downloadedCollection = receivedDownloadedCollection as DownloadedAssetCollection<T>;
        if (downloadedCollection != null)
        {
            SafeDebug.Log("Downloaded collection correctly assigned.");
            downloadedCollection.RefreshAccessKeys();
        }
        else
        {
            SafeDebug.Log("User collection could not be assigned.");
            downloadedCollection = new DownloadedAssetCollection<T>();
        }
        downloadedCollection.Init(accountManager, azure, deviceSpec, storage, httpUseStatus);
        IncludedAssetCollection<T> includedCollection = new IncludedAssetCollection<T>();
        includedCollection.Name = "Included";
        for (int i = 0; i < includedCollectionMaker.Size; i++)
        {
            includedCollection.Add(includedCollectionMaker.Item(i));
        }
        choosableCollections.Add(includedCollection);
        displayableCollections.Add(includedCollection);
        displayableCollections.Add(downloadedCollection);
        onInitComplete();
    }

    #region Added for standing alone version

    static void BeginLoad<T0>(string filePath, IStorage storage, System.Action<ITexturedAssetCollection> onComplete) where T0 : ITexturedAssetCollection, new()
    {
        XmlSerializer mySerializer = new XmlSerializer(typeof(T0));
        SafeDebug.Log("Starting to load assets");

        // Legacy variables.
        Old.UserMapCollection oldMaps = null;
        Old.UserPortraitsCollection oldPortraits = null;
        UserAssetCollection<PortraitAsset> portraitAssets = null;
        UserAssetCollection<MapAsset> mapAssets = null;

        T0 assets;
        // Get text of whole file...
        storage.ReadTextAsync(filePath, (string text) =>
        {
            try
            {
                // Deserialize from text...
                MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(text));
                using (memStream)
                {
                    assets = (T0)mySerializer.Deserialize(memStream);
                    SafeDebug.Log("Deserialized OK.");
                }
            }
            #region Catch old format deserialization error and resurrect the data.
            catch (System.InvalidOperationException e)
            {
                // This suggests that the file is not in the new format. But wait, it could just be an empty file.
                // Rather than test for that, just ignore this kind of error and continue.
                assets = default(T0) != null ? default(T0) : new T0();
                SafeDebug.LogError("InvalidOperationException when deserializing assets: " + e.Message);
            }
            catch (System.Xml.XmlException e)
            {
                // This suggests that the file is also corrupted.
                assets = default(T0) != null ? default(T0) : new T0();
                string e2 = string.Empty; if (e.InnerException != null) { e2 = " " + e.InnerException.Message; }
                SafeDebug.LogError("XMLException when deserializing assets: " + e.Message + e2);
                // Delete the xml file as apparently it's not capable of being read.
                // We will try to resurrect what we can from the texture files.
                storage.DeleteAsync(filePath, () => { }, s => { SafeDebug.Log("Delete of assets failed. " + s); });
            }
            #endregion
            onComplete(assets);
        }, s => 
        {
            assets = default(T0) != null ? default(T0) : new T0();
            onComplete(assets);
        });
    }

    /// <summary>
    /// Asynchronously converts old maps to new map assets in the user asset collection.
    /// </summary>
    /// <param name="assets"></param>
    /// <param name="oldMaps"></param>
    void ConvertOldMapsAsync(ITexturedAssetCollection assets, Old.UserMapCollection oldMaps, System.Action<ITexturedAssetCollection> onComplete)
    {
        SafeDebug.Log("ConvertOldMapsAsync");
        UserAssetCollection<T> mapAssets = assets as UserAssetCollection<MapAsset> as UserAssetCollection<T>;
        if (oldMaps.Maps.Count > 0 && mapAssets != null)
        {
            // Get last item and remove it from list.
            int end = oldMaps.Maps.Count-1;
            Old.UserMap oldMap = oldMaps.Maps[end];
            oldMaps.Maps.RemoveAt(end);
            // Load texture map from file.
            string loadPath = FileUtil.Combine(applicationWrapper.PersistentDataPath, oldMap.TexturePath);
            storage.LoadTextureFromFileAsync(loadPath, TextureWrapMode.Clamp, (mapTexture) =>
            {
                SafeDebug.Log("mapTexture mipmap levels: " + mapTexture.mipmapCount);
                // Save map texture and thumbnail.
                MapAsset newMap = new MapAsset();
                // Generate new Guid for this map.
                newMap.AssetID = guidWrapper.NewGuid();
                newMap.FriendlyName = oldMap.FriendlyName;
                newMap.OffsetInSquares = oldMap.Offset / oldMap.PixelsPerSquare;
                newMap.SizeInSquares = mapTexture.width / oldMap.PixelsPerSquare;
                newMap.TextureName = newMap.AssetID.ToString();
                mapAssets.BeginSaveTexturesAndThumbnails(newMap.TextureName, mapTexture, loadPath, () =>
                {
                    SafeDebug.Log("Saved assets for map " + newMap.AssetID);
                    mapAssets.Add(newMap as T);
                    ConvertOldMapsAsync(assets, oldMaps, onComplete);
                }, s =>
                {
                    ConvertOldMapsAsync(assets, oldMaps, onComplete);
                });
            }, errorDescription =>
            {
                ConvertOldMapsAsync(assets, oldMaps, onComplete);
            });
        }
        else
        {
            if (mapAssets != null)
            {
                UnityEngine.Debug.Log("Saving old maps in new format.");
                SaveAsync(mapAssets);
            }
            onComplete(assets);
        }
    }

    /// <summary>
    /// Asynchronously converts old portraits to new portrait assets in the user asset collection.
    /// </summary>
    /// <param name="assets"></param>
    /// <param name="oldPortraits"></param>
    void ConvertOldPortraitsAsync(ITexturedAssetCollection assets, Old.UserPortraitsCollection oldPortraits, System.Action<ITexturedAssetCollection> onComplete)
    {
        SafeDebug.Log("ConvertOldPortraitsAsync");
        UserAssetCollection<T> portraitAssets = assets as UserAssetCollection<PortraitAsset> as UserAssetCollection<T>;
        if (oldPortraits.Portraits.Count > 0 && portraitAssets != null)
        {
            // Get last item and remove it from list.
            int end = oldPortraits.Portraits.Count - 1;
            Old.UserPortrait oldPortrait = oldPortraits.Portraits[end];
            oldPortraits.Portraits.RemoveAt(end);
            // Load texture Portrait from file.
            string loadPath = FileUtil.Combine(applicationWrapper.PersistentDataPath, oldPortrait.TexturePath);
            SafeDebug.Log("loadPath: " + loadPath);
            storage.LoadTextureFromFileAsync(loadPath, TextureWrapMode.Clamp, (portraitTexture) =>
            {
                // Save Portrait texture and thumbnail.
                PortraitAsset newPortrait = new PortraitAsset();
                // Generate new Guid for this Portrait.
                newPortrait.AssetID = guidWrapper.NewGuid();
                newPortrait.FriendlyName = oldPortrait.FriendlyName;
                newPortrait.ModelType = eMiniatureModelType.RoundedCardFullHeight;
                newPortrait.PreferredFormFactor = eBoardPieceFormFactor.Card;
                newPortrait.SizeCategory = oldPortrait.PreferredSize;
                newPortrait.TextureName = newPortrait.AssetID.ToString();
                portraitAssets.BeginSaveTexturesAndThumbnails(newPortrait.TextureName, portraitTexture, loadPath, () =>
                {
                    SafeDebug.Log("Saved assets for portrait " + newPortrait.AssetID);
                    portraitAssets.Add(newPortrait as T);
                    ConvertOldPortraitsAsync(assets, oldPortraits, onComplete);
                }, s =>
                {
                    ConvertOldPortraitsAsync(assets, oldPortraits, onComplete);
                });
            }, errorDescription =>
            {
                ConvertOldPortraitsAsync(assets, oldPortraits, onComplete);
            });
        }
        else
        {
            SafeDebug.Log("Finished converting old portraits.");
            if (portraitAssets != null)
            {
                UnityEngine.Debug.Log("Saving old portraits in new format.");
                SaveAsync(portraitAssets);
            }
            onComplete(assets);
        }
    }

    void LoadAsync<S>(string filePath, System.Action<ITexturedAssetCollection> onComplete) where S : ITexturedAssetCollection, new()
    {
        XmlSerializer mySerializer = new XmlSerializer(typeof(S));
        SafeDebug.Log("Starting to load assets");
        // Get text of whole file...
        storage.ReadTextAsync(filePath, (string text) =>
        {
            S assets;
            SafeDebug.Log("after ReadTextAsync succeeded.");
            try
            {
                // Deserialize from text...
                using (MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                {
                    try
                    {
                        assets = (S)mySerializer.Deserialize(memStream);
                        SafeDebug.Log("Deserialized OK.");
                    }
                    #region Catch old format deserialization error and resurrect the data.
                    catch (System.InvalidOperationException e)
                    {
                        // This suggests that the file is not in the new format. But wait, it could just be an empty file.
                        // Rather than test for that, just ignore this kind of error and continue.
                        assets = default(S) != null ? default(S) : new S();
                        SafeDebug.LogError("InvalidOperationException when deserializing assets: " + e.Message);
                        // Try an old serializer.
                        LoadOldAssetsAsync<S>(text, onComplete);
                        return;
                    }
                    catch (System.Xml.XmlException e)
                    {
                        // This suggests that the file is also corrupted.
                        assets = default(S) != null ? default(S) : new S();
                        string e2 = string.Empty; if (e.InnerException != null) { e2 = " " + e.InnerException.Message; }
                        SafeDebug.LogError("XMLException when deserializing assets: " + e.Message + e2);
                        // Delete the xml file as apparently it's not capable of being read.
                        // We will try to resurrect what we can from the texture files.
                        storage.DeleteAsync(filePath, () => { }, s => { SafeDebug.Log("Delete of assets failed. " + s); });
                    }
                    #endregion
                }
            }
            catch (System.ArgumentNullException e)
            {
                assets = default(S) != null ? default(S) : new S();
                SafeDebug.LogError("ArgumentNullException when deserializing assets: " + e.Message);
            }
            catch (System.Text.EncoderFallbackException e)
            {
                assets = default(S) != null ? default(S) : new S();
                SafeDebug.LogError("EncoderFallbackException when deserializing assets: " + e.Message);
                storage.DeleteAsync(filePath, () => { }, s => { SafeDebug.Log("Delete of assets failed. " + s); });
            }
            onComplete(assets);
        }, s =>
        {
            S assets = default(S) != null ? default(S) : new S();
            onComplete(assets);
        });
    }

    void LoadOldAssetsAsync<S>(string xmlText, System.Action<ITexturedAssetCollection> onComplete) where S : ITexturedAssetCollection, new()
    {
        S assets = default(S) != null ? default(S) : new S();
        UserAssetCollection<T> userAssets = assets as UserAssetCollection<T>;
        if (userAssets != null)
        {
            userAssets.Init(applicationWrapper, storage, textureAssestSaver);
            SafeDebug.Log("userAssets inited.");
        }
        else
        {
            SafeDebug.Log("userAssets not inited because type not recognised.");
            
        }
        if (typeof(T) == typeof(MapAsset))
        {
            // Try an old serializer.
            XmlSerializer serializerOld = new XmlSerializer(typeof(Old.UserMapCollection));
            byte[] loadedData = Encoding.UTF8.GetBytes(xmlText);
            using (MemoryStream memStreamOld = new MemoryStream(loadedData))
            {
                try
                {
                    Old.UserMapCollection oldMaps = (Old.UserMapCollection)serializerOld.Deserialize(memStreamOld);
                    ConvertOldMapsAsync(assets, oldMaps, onComplete);
                }
                catch (System.InvalidOperationException e)
                {
                    SafeDebug.LogError("InvalidOperationException when deserializing old user maps. " + e.Message);
                    onComplete(assets);
                }
                catch (System.Xml.XmlException e)
                {
                    SafeDebug.LogError("XMLException when deserializing old user maps. " + e.Message);
                    onComplete(assets);
                }
            }
        }
        else if (typeof(T) == typeof(PortraitAsset))
        {
            // Try an old serializer.
            XmlSerializer serializerOld = new XmlSerializer(typeof(Old.UserPortraitsCollection));
            byte[] loadedData = Encoding.UTF8.GetBytes(xmlText);
            using (MemoryStream memStreamOld = new MemoryStream(loadedData))
            {
                try
                {
                    Old.UserPortraitsCollection oldPortraits = (Old.UserPortraitsCollection)serializerOld.Deserialize(memStreamOld);
                    ConvertOldPortraitsAsync(assets, oldPortraits, onComplete);
                }
                catch (System.InvalidOperationException e)
                {
                    SafeDebug.LogError("InvalidOperationException when deserializing old user portraits. " + e.Message);
                    onComplete(assets);
                }
                catch (System.Xml.XmlException e)
                {
                    SafeDebug.LogError("XMLException when deserializing old user portraits. " + e.Message);
                    onComplete(assets);
                }
            }
        }
        else
        {
            SafeDebug.Log("Type of T not recognised. " + typeof(T).ToString() + ". Bypassing load of old assets.");
            onComplete(assets);
        }
    }

    static bool LoadAny<T0>(string filePath, out T0 assets) where T0 : ITexturedAssetCollection, new()
    {
        bool loaded = false;
        XmlSerializer mySerializer = new XmlSerializer(typeof(T0));
        SafeDebug.Log("Starting to load assets");
        try
        {
            using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
            {
                try
                {
                    // Deserialize from text...
                    assets = (T0)mySerializer.Deserialize(fileStream);
                    loaded = true;
                }
                #region Catch old format deserialization error and resurrect the data.
                catch (System.InvalidOperationException e)
                {
                    // This suggests that the file is not in the new format. But wait, it could just be an empty file.
                    // Rather than test for that, just ignore this kind of error and continue.
                    assets = default(T0) != null ? default(T0) : new T0();
                    SafeDebug.LogError("InvalidOperation when deserializing assets: " + e.Message);
                    SafeDebug.LogError("Trying to resurrect old version.");
                    fileStream.Seek(0, 0);
                    if (assets is UserAssetCollection<MapAsset>)
                    {
                        SafeDebug.Log("Being loaded into maps.");
                        // Try an old serializer.
                        XmlSerializer serializerOld = new XmlSerializer(typeof(Old.UserMapCollection));
                        try
                        {
                            Old.UserMapCollection oldMaps = (Old.UserMapCollection)serializerOld.Deserialize(fileStream);
                            SafeDebug.Log("Successfully deserialised old maps.");
                            foreach (Old.UserMap umap in oldMaps.Maps)
                            {
                                MapAsset map = new MapAsset();
                                map = new MapAsset();
                                map.AssetID = System.Guid.NewGuid();
                                map.FriendlyName = umap.FriendlyName;
                                map.OffsetInSquares = umap.Offset / umap.PixelsPerSquare;
                                map.TextureName = map.AssetID.ToString();
                            }
                        }
                        catch (System.InvalidOperationException)
                        {
                            SafeDebug.LogError("InvalidOperation when deserialising old maps. " + e.Message);
                        }
                        catch (System.Xml.XmlException)
                        {
                            SafeDebug.LogError("XmlException when deserialising old maps. " + e.Message);
                        }
                    }
                    else if (assets is UserAssetCollection<PortraitAsset>)
                    {
                        SafeDebug.Log("Being loaded into portraits.");
                    }
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(fileStream, System.Text.Encoding.UTF8))
                    {
                        fileStream.Seek(0, 0);
                        // DEBUG check what's in the asset file.
                        try
                        {
                            string data = reader.ReadToEnd();
                            SafeDebug.Log("Old asset data: " + data);
                        }
                        catch (System.ArgumentNullException ex)
                        {
                            SafeDebug.LogError("Reading asset data failed. " + ex.Message);
                        }
                        catch (System.ArgumentException ex)
                        {
                            SafeDebug.LogError("Reading asset data failed." + ex.Message);
                        }
                        catch (System.OutOfMemoryException ex)
                        {
                            SafeDebug.LogError("Reading asset data failed." + ex.Message);
                        }
                        catch (System.IO.IOException ex)
                        {
                            SafeDebug.LogError("Reading asset data failed." + ex.Message);
                        }
                    }
                }
                catch (System.Xml.XmlException e)
                {
                    // This suggests that the file is also corrupted.
                    assets = default(T0) != null ? default(T0) : new T0();
                    SafeDebug.LogError("XMLException when deserializing assets: " + e.Message);
                    System.IO.File.Delete(filePath);
                }

                #endregion
            }
        }
        catch (System.IO.FileNotFoundException)
        {
            // No file?
            assets = default(T0) != null ? default(T0) : new T0();
            loaded = true;
        }
        catch (System.IO.IsolatedStorage.IsolatedStorageException)
        {
            assets = default(T0) != null ? default(T0) : new T0();
            loaded = true;
        }
        assets.RefreshAccessKeys();
        return loaded;
    }

    void SaveAsync(UserAssetCollection<T> userAssets)
    {
        XmlSerializer mySerializer = new XmlSerializer(typeof(UserAssetCollection<T>));
        string xmlString = null;
        using (MemoryStream memStream = new MemoryStream())
        {
            using (StreamWriter writer = new StreamWriter(memStream))
            {
                try
                {
                    mySerializer.Serialize(writer, userAssets);
                    SafeDebug.Log("Serialized " + userAssets.Count + " assets.");
                }
                catch (System.InvalidOperationException e)
                {
                    string e2 = string.Empty; if (e.InnerException != null) { e2 = " " + e.InnerException.Message; }
                    SafeDebug.LogError("InvalidOperationException when saving user assets. " + e.Message + e2);
                    return;
                }
                memStream.Position = 0;
                using (StreamReader streamReader = new StreamReader(memStream))
                {
                    SafeDebug.Log("Got stream reader.");
                    xmlString = streamReader.ReadToEnd();
                    SafeDebug.Log("Length of text: " + xmlString.Length);
                }
            }
        }
        string filePath = FileUtil.Combine(applicationWrapper.PersistentDataPath, new T().UserStoreFileName);
        storage.SaveTextAsync(xmlString, filePath, () =>
        {
            SafeDebug.Log("UserAssetCollection saved.");
        }, s =>
        {
            SafeDebug.LogError("UserAssetCollection save failed: " + s);
        });
    }
    #endregion

    /// <summary>
    /// Adds the asset to the user asset collection and refreshes the 'can be removed' status of all the user's assets.
    /// </summary>
    /// <param name="asset"></param>
    public void AddUserAsset(T asset)
    {
        userCollection.Add(asset);
        userCollection.RefreshAccessKeys();
        SafeDebug.Log("Asset added to user collection, new count: " + userCollection.Count);
        RaiseUserCollectionChangedEvent();
    }

    /// <summary>
    /// Returns the asset ID of an item in the specified choosable collection.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="collection"></param>
    /// <returns></returns>
    public Guid AssetIDOfItemInCollection(int item, int collection)
    {
        return choosableCollections[collection].AssetIDOfItem(item);
    }

    public void ClearDeletedUserAsset(Guid guid)
    {
        userCollection.ClearDeletedAsset(guid);
    }

    /// <summary>
    /// Returns true if the specified collection can be deleted from.
    /// </summary>
    /// <param name="collection"></param>
    /// <returns></returns>
    public bool CollectionIsEditable(int collection)
    {
        // Get IsEditable status from correct collection...
        return choosableCollections[collection].IsEditable;
    }

    /// <summary>
    /// Tells you which sub-collection an asset is in.
    /// </summary>
    /// <param name="assetID"></param>
    /// <returns></returns>
    public void BeginContains(Guid assetID, System.Action<int> onContains)
    {
        containsCheckAssetID = assetID;
        this.onContains = onContains;
        containsCheckIndex = 0;
        if (displayableCollections.Count > 0)
        {
            SafeDebug.Log(SafeDebug.eRichTextColour.normal, "AssetCollections.BeginContains() with index: " + containsCheckIndex + " for \"" + containsCheckAssetID + "\".");

            displayableCollections[containsCheckIndex].BeginContains(containsCheckAssetID, OnCollectionContains);
        }
        else
        {
            OnCollectionContains(false);
        }
    }

    void OnCollectionContains(bool doesContain)
    {
        if (doesContain)
        {
            onContains(containsCheckIndex);
        }
        else
        {
            containsCheckIndex++;
            if (containsCheckIndex < displayableCollections.Count)
            {

                SafeDebug.Log(SafeDebug.eRichTextColour.normal, "AssetCollections.OnCollectionContains(" + doesContain + ") with new index: " + containsCheckIndex + " for \"" + containsCheckAssetID + "\".");

                displayableCollections[containsCheckIndex].BeginContains(containsCheckAssetID, OnCollectionContains);
            }
            else
            {
                // We didn't find it in any collection, so indicate this as by returning -1.
                onContains(-1);
            }
        }
    }

    public List<Guid> DeletedUserAssets()
    {
        return userCollection.DeletedAssets();
    }

    /// <summary>
    /// Gets the friendly name of the map specified by the collection and item indices.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="collection"></param>
    /// <returns></returns>
    public string FriendlyNameOfItemInCollectionUriDataStringEscaped(int item, int collection)
    {
        return choosableCollections[collection].FriendlyNameOfItemUriDataStringEscaped(item);
    }

    /// <summary>
    /// Returns a map from the collections.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="collection"></param>
    /// <returns></returns>
    public T ItemInCollection(int item, int collection)
    {
        return choosableCollections[collection].Item(item);
    }

    /// <summary>
    /// Gets how many items are in the specified sub-collection.
    /// </summary>
    /// <param name="collection"></param>
    /// <returns></returns>
    public int ItemsInCollection(int collection)
    {
        return choosableCollections[collection].Count;
    }

    public void BeginGetTextureLoadUrlOfAsset(Guid assetID, int collectionIndex, System.Action<string> onSucceeded, System.Action<string> onFailed)
    {
        onGetTextureLoadUrlSucceeded = onSucceeded;
        onGetTextureLoadUrlFailed = onFailed;
        SafeDebug.Log("BeginGetTextureLoadUrlOfAsset() with collection index: " + collectionIndex);
        displayableCollections[collectionIndex].BeginGetTextureLoadUrl(assetID, OnGetTextureLoadUrlSucceeded, OnGetTextureLoadUrlFailed);
    }

    void OnGetTextureLoadUrlSucceeded(string loadUrl)
    {
        SafeDebug.Log("OnGetTextureLoadUrlSucceeded()");
        onGetTextureLoadUrlSucceeded(loadUrl);
    }

    void OnGetTextureLoadUrlFailed(string errorDescription)
    {
        SafeDebug.Log("OnGetTextureLoadUrlFailed()");
        onGetTextureLoadUrlFailed(errorDescription);
    }

    public void BeginRemove(Guid assetID, bool recordTheDeletion, System.Action onRemoveCompleted)
    {
        SafeDebug.Log("AssetCollections.BeginRemove()");
        containsCheckForRemovalAssetID = assetID;
        this.recordTheDeletion = recordTheDeletion;
        containsCheckForRemovalIndex = 0;
        this.onRemoveCompleted = onRemoveCompleted;
        choosableCollections[containsCheckForRemovalIndex].BeginContains(assetID, OnContainsForRemoval);
    }

    void OnContainsForRemoval(bool doesContain)
    {
        SafeDebug.Log("AssetCollections.OnContainsForRemoval() doesContain: " + doesContain);
        if (doesContain)
        {
            choosableCollections[containsCheckForRemovalIndex].BeginRemove(containsCheckForRemovalAssetID, recordTheDeletion, OnRemoveCompleted);
        }
        else
        {
            containsCheckForRemovalIndex++;
            if (containsCheckForRemovalIndex < choosableCollections.Count)
            {
                choosableCollections[containsCheckForRemovalIndex].BeginContains(containsCheckForRemovalAssetID, OnContainsForRemoval);
            }
            else
            {
                // We didn't find it anywhere.
                onRemoveCompleted();
            }
        }
    }

    void OnRemoveCompleted()
    {
        choosableCollections[containsCheckForRemovalIndex].RefreshAccessKeys();
        RaiseUserCollectionChangedEvent();
        onRemoveCompleted();
    }

    /// <summary>
    /// Tries to get the name of the specified choosable collection.
    /// </summary>
    /// <param name="collection"></param>
    /// <param name="name"></param>
    /// <returns>Was successful?</returns>
    public bool TryGetNameOfChoosableCollection(int collection, out string name)
    {
        bool success = false;
        name = string.Empty;
        if (collection < choosableCollections.Count)
        {
            name = choosableCollections[collection].Name;
            success = true;
        }
        return success;

    }

    /// <summary>
    /// Saves the user collection asynchronously.
    /// </summary>
    public void SaveUserCollectionAsync()
    {
        SaveAsync(userCollection);
    }

    public void BeginSaveUserTexturesAndThumbnails(string textureName, Texture2D mediumOrSmallTexture,
        string mediumOrSmallImageFilePath, System.Action onSaveFinished, System.Action<string> onSaveError)
    {
        userCollection.BeginSaveTexturesAndThumbnails(textureName, mediumOrSmallTexture, mediumOrSmallImageFilePath,
            onSaveFinished, onSaveError);
    }

    /// <summary>
    /// Sorts the user collection.
    /// </summary>
    public void Sort()
    {
        userCollection.Sort();
    }

    /// <summary>
    /// Gets the texture load URL, passing in the indexes for the required asset.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="collection"></param>
    /// <returns></returns>
    public string TextureLoadUrlOfItemInCollection(int item, int collection)
    {
        Guid assetID = displayableCollections[collection].AssetIDOfItem(item);
        string url;
        if (displayableCollections[collection].TryGetTextureLoadUrl(assetID, out url))
        {
            return url;
        }
        return null;
    }

    public void TrimTextureCache()
    {
        textureCache.Trim();
    }

    /// <summary>
    /// Tries to get the asset with the specified asset ID from the displayable collections.
    /// </summary>
    /// <returns><c>true</c>, if the asset was found, <c>false</c> otherwise.</returns>
    /// <param name="assetID">Asset identifier.</param>
    /// <param name="asset">The asset found.</param>
    public bool TryGetAsset(Guid assetID, out T asset)
    {
        foreach (AssetCollection<T> collection in displayableCollections)
        {
            if (collection.TryGetAsset(assetID, out asset))
            {
                return true;
            }
        }
        asset = null;
        return false;
    }

    public bool TryGetTexture(Guid assetID, out Texture2D texture)
    {
        string loadUrl = TextureLoadUrlOfAsset(assetID);
        if (loadUrl != null)
        {
            if (FileUtil.PathBeginsWithFileProtocol(loadUrl))
            {
                return textureCache.TryGetTexture(loadUrl, out texture);
            }
            else
            {
                SafeDebug.Log("Loading texture resource: " + loadUrl);
                texture = Resources.Load(loadUrl) as Texture2D;
                return texture != null;
            }
        }
        else
        {
            SafeDebug.Log("Null path trying to get url for: " + assetID.ToString());
        }
        texture = null;
        return false;
    }

    public bool TryGetThumbnailForItemInCollection(int item, int collection, int size, out Texture2D thumbnail)
    {
        string loadUrl;
        if (TryGetThumbnailLoadUrlOfItemInCollection(item, collection, size, out loadUrl))
        {
            if (FileUtil.PathBeginsWithFileProtocol(loadUrl))
            {
                return textureCache.TryGetTexture(loadUrl, out thumbnail);
            }
            else
            {
                thumbnail = Resources.Load(loadUrl) as Texture2D;
                return thumbnail != null;
            }
        }
        thumbnail = null;
        return false;
    }

    public void Update()
    {
    }

    public string UserTextureSavePath(string textureName, bool isMediumSized)
    {
        return userCollection.TextureSavePath(textureName, isMediumSized);
    }

    public string UserThumbnailSavePath(string textureName, int size)
    {
        return userCollection.ThumbnailSavePath(textureName, size);
    }

    void RaiseUserCollectionChangedEvent()
    {
        if (UserCollectionChanged != null)
        {
            UserCollectionChanged(this, EventArgs.Empty);
        }
    }

    string TextureLoadUrlOfAsset(Guid assetID)
    {
        string url = null;
        foreach (AssetCollection<T> collection in displayableCollections)
        {
            if (collection.TryGetTextureLoadUrl(assetID, out url))
            {
                return url;
            }
        }
        return null;
    }

    /// <summary>
    /// Tries to get the thumbnail load URL, given the sub-collection index the desired map has.
    /// </summary>
    /// <returns>Was successful?</returns>
    bool TryGetThumbnailLoadUrlOfItemInCollection(int item, int collection, int size, out string thumbnailUrl)
    {
        return choosableCollections[collection].TryGetThumbnailLoadUrlOfItem(item, size, out thumbnailUrl);
    }
}
